/*
 * JSON shape of a location's company, copied field by field into CompanyDto.
 */
namespace GartaRa.SnmpService.Remote.Poco
{
    public class CompanyPoco
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
