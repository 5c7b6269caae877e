/*
 * Wipes punches, attendance data and employees through DBHelper, then every department not flagged
 * as default.
 */
using BelviFen.AccessDataSync;

namespace BelviFen.BLL.System
{
    /// <summary>
    /// 系统初始化
    /// </summary>
    public class SystemInitialization
    {
        /// <summary>
        /// 清空签到记录、考勤数据、人员和默认部门以外的部门
        /// </summary>
        public static void InitializeSystem()
        {
            // The attendance tables are listed before hr_employee, and departments are handled
            // last, after this loop.
            string[] tables = { "att_punches", "att_day_details", "att_day_summary", "att_exceptionassign",
                "att_employee_shift", "att_employee_temp_shift", "hr_employee" };
            foreach (string table in tables)
            {
                DBHelper.CreateSQLQuery(" delete from " + table, null);
            }
            DBHelper.CreateSQLQuery(" delete from hr_department where defaultDepartment <> 1", null);
        }
    }
}
