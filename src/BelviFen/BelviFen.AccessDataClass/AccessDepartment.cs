/*
 * Carries one department row as read from Access; the sync finds the stored row by dept_code, or
 * by old_dept_code when updating.
 */
namespace BelviFen.AccessDataClass
{
    /// <summary>
    /// Access数据库中的部门
    /// </summary>
    public class AccessDepartment
    {
        public int dept_code { get; set; }
        /// <summary>
        /// 修改前的部门编号
        /// </summary>
        public int old_dept_code { get; set; }
        public string dept_name { get; set; }
        public int dept_parentcode { get; set; }
    }
}
