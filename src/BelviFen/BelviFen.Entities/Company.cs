namespace BelviFen.Entities
{
    /// <summary>
    /// 公司
    /// </summary>
    public class Company
    {
        /// <summary>
        /// Departments link here; new ones land in company 1.
        /// </summary>
        public int id { get; set; }
    }
}
