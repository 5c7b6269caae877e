/*
 * Holds an employee's first and last name, reached through Employee.emp_Name.
 */
namespace BelviFen.Entities.HR
{
    /// <summary>
    /// 人员姓名
    /// </summary>
    public class EmployeeName
    {
        public string emp_firstname { get; set; }
        public string emp_lastname { get; set; }
    }
}
