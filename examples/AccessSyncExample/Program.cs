/*
 * Writes a fixed set of sample departments, employees and punches into the database file named by
 * the first argument through AccessSyncData, then prints each stored employee and the punch count.
 * A file that does not exist yet first gets the schema from BelviFen.sql beside the program. The
 * three CreateEntity calls run departments, then employees, then punches, because each later kind
 * is tied to an earlier one by department code or pin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelviFen.AccessDataClass;
using BelviFen.AccessDataSync;
using BelviFen.Entities.HR;

namespace AccessSyncExample
{
    /// <summary>
    /// 把从Access数据库读出的部门、人员和签到记录同步到参数给出的数据库文件
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string path = args[0];
            // Checked before anything touches the path, so it reflects the file as it was at
            // start; an existing file keeps its rows and skips the schema.
            bool isNew = !File.Exists(path);
            AccessSyncData sync = new AccessSyncData("Data Source=" + path);
            if (isNew)
            {
                DBHelper.CreateSQLQuery(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "BelviFen.sql")), null);
            }

            // Sales East names Sales as its parent in the same call; on a fresh file its
            // dept_parentcode stays the code 10, and only a later run, with Sales already stored,
            // puts in Sales' row id.
            sync.CreateEntity(new List<Object>()
            {
                new AccessDepartment() { dept_code = 10, dept_name = "Sales", dept_parentcode = 1 },
                new AccessDepartment() { dept_code = 11, dept_name = "Sales East", dept_parentcode = 10 }
            });
            sync.CreateEntity(new List<Object>()
            {
                new AccessEmployee() { emp_pin = 1001, emp_firstname = "Ann", emp_lastname = "Lee", emp_dept = 10, emp_hiredate = new DateTime(2020, 3, 1) },
                new AccessEmployee() { emp_pin = 1002, emp_firstname = "Bo", emp_lastname = "Chen", emp_dept = 10, emp_hiredate = new DateTime(2021, 7, 15) },
                new AccessEmployee() { emp_pin = 1003, emp_firstname = "Cy", emp_lastname = "Wu", emp_dept = 11, emp_hiredate = new DateTime(2022, 1, 10) }
            }, true);
            // Punches are matched to employees by pin and a pin with no stored employee is
            // skipped, so pins 1001 and 1003 must already be stored by the call above.
            sync.CreateEntity(new List<Object>()
            {
                new AccessPunches() { emp_pin = 1001, punch_time = DateTime.Now.AddHours(-9), punch_state = 0 },
                new AccessPunches() { emp_pin = 1001, punch_time = DateTime.Now, punch_state = 1 },
                new AccessPunches() { emp_pin = 1003, punch_time = DateTime.Now, punch_state = 0 }
            });

            foreach (Employee employee in DBHelper.GetEntityAll<Employee>())
            {
                Console.WriteLine("{0}  {1} {2}  {3}", employee.emp_pin, employee.emp_Name.emp_firstname, employee.emp_Name.emp_lastname, employee.department.dept_name);
            }
            Console.WriteLine("punches: " + DBHelper.GetEntitie<long>("select count(*) from Punches"));
        }
    }
}
