/*
 * Identifies a category assignment document by Id and carries a user id.
 */
namespace Oblatix.ManicTime.Shared.ProductivityAndCategories;

public record CategoryAssignment(string Id, int UserId);
