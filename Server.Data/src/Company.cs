namespace Server.Data
{
    /// <summary>
    /// Server-side company entity. CompanyDto and LocationDto copy from it; ApiKey goes only into
    /// LocationDto.ApiKey.
    /// </summary>
    public class Company
    {
        public virtual string Name { get; set; }

        public virtual string Code { get; set; }

        public virtual string ApiKey { get; set; }
    }
}
