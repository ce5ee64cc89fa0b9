/*
 * Names the role a company holds; the underlying values run from zero.
 */
namespace Server.Data
{
    public enum CompanyRole
    {
        Distributor,
        Reseller,
        Company
    }
}
