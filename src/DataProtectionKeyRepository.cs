using System.Xml.Linq;
using Microsoft.AspNetCore.DataProtection.Repositories;
using Oblatix.ManicTime.Shared.DocumentDb;

/// <summary>
/// Keeps the Data Protection keys in the document database, one document per key.
/// </summary>
internal class DataProtectionKeyRepository(DocumentDatabase documentDatabase) : IXmlRepository
{
    private const string Collection = "dataProtectionKeys";

    public IReadOnlyCollection<XElement> GetAllElements() =>
        documentDatabase.GetAllAsync<string>(Collection, CancellationToken.None).GetAwaiter().GetResult().Select(XElement.Parse).ToArray();

    public void StoreElement(XElement element, string friendlyName) =>
        documentDatabase.SaveAsync(Collection, friendlyName, element.ToString(), CancellationToken.None).GetAwaiter().GetResult();
}
