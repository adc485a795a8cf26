/*
 * A System.ComponentModel.License that carries a license key, a quantity and a license name, all
 * fixed at construction. Dispose does nothing because the class holds no resources.
 */
using System.ComponentModel;

internal class ProductLicense : License
{
    private string _licenseKey;
    private int _quantity;
    private string _licenseName;

    public ProductLicense(string theLicenseKey, int theQuantity, string theLicenseName)
    {
        _licenseKey = theLicenseKey;
        _quantity = theQuantity;
        _licenseName = theLicenseName;
    }

    public override string LicenseKey => _licenseKey;

    public string LicenseName => _licenseName;

    public int Quantity => _quantity;

    public override void Dispose()
    {
    }
}
