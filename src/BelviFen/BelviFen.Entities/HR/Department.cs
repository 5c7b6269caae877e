/*
 * Stored department as DBHelper maps it, with a row id beside the dept_code that the sync matches
 * on.
 */
namespace BelviFen.Entities.HR
{
    /// <summary>
    /// 部门
    /// </summary>
    public class Department
    {
        public int id { get; set; }
        public int dept_code { get; set; }
        public string dept_name { get; set; }
        /// <summary>
        /// Holds the parent's row id once the parent is stored, otherwise the parent's code.
        /// </summary>
        public int dept_parentcode { get; set; }
        public int dept_operationmode { get; set; }
        /// <summary>
        /// 默认部门为1
        /// </summary>
        public int defaultDepartment { get; set; }
        /// <summary>
        /// Synced departments point at company 1.
        /// </summary>
        public Company company { get; set; }
    }
}
