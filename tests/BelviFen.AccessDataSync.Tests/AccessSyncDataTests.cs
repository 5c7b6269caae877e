/*
 * Drives AccessSyncData against a throwaway database for each test and checks the rows it leaves.
 * Each instance builds AccessSyncData on its own temporary path and loads the schema, and Dispose
 * deletes the file. Asserts read back either through DBHelper's entity queries or through Scalar,
 * which opens a separate connection to the same file. Most cases are theories that run twice, with
 * the batch flag off and on, and expect the same outcome. The default connection string is
 * captured once by reflection so that the one test needing it can put it back.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using BelviFen.AccessDataClass;
using BelviFen.Entities.HR;
using BelviFen.Entities.Terminals;
using Xunit;

namespace BelviFen.AccessDataSync.Tests
{
    /// <summary>
    /// DBHelper is static, so every test stands in this one class, which xunit runs one test at a time,
    /// each on a fresh database file made from the schema file.
    /// </summary>
    public class AccessSyncDataTests : IDisposable
    {
        /// <summary>
        /// Holds DBHelper's private connectString as it stood before any test ran; a static
        /// constructor runs before the first instance constructor, so no test has changed it yet.
        /// </summary>
        private static readonly string defaultConnectString;
        /// <summary>
        /// A new GUID name per instance, and xunit makes one instance per test, so no test sees
        /// another test's file.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly AccessSyncData sync;

        static AccessSyncDataTests()
        {
            // read before any test sets DBHelper.ConnectString
            defaultConnectString = (string)typeof(DBHelper).GetField("connectString", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public AccessSyncDataTests()
        {
            // AccessSyncData is built first and the schema runs second, the same order the example
            // program uses.
            sync = new AccessSyncData("Data Source=" + path);
            DBHelper.CreateSQLQuery(File.ReadAllText("BelviFen.sql"), null);
        }

        public void Dispose()
        {
            // Removes this test's file; the BelviFen.db made by the default-constructor test is
            // not removed here.
            File.Delete(path);
        }

        /// <summary>
        /// Reads one value over its own connection, closed by the using block, apart from DBHelper;
        /// SQLite returns integer columns and counts as long, hence expectations such as 1L.
        /// </summary>
        private object Scalar(string sql)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                return new SQLiteCommand(sql, connection).ExecuteScalar();
            }
        }

        private static List<Object> List(params Object[] items)
        {
            return new List<Object>(items);
        }

        /// <summary>
        /// An old value left at 0 means the old code equals the new one, so UpdateEntity finds the
        /// row under its current code; passing old models a renumbered department.
        /// </summary>
        private static AccessDepartment Dept(int code, int parent, string name = "Dept", int old = 0)
        {
            return new AccessDepartment() { dept_code = code, old_dept_code = old == 0 ? code : old, dept_parentcode = parent, dept_name = name };
        }

        /// <summary>
        /// The same rule applies to old_emp_pin: Emp(1002, 10, old: 1001) stands for employee 1001
        /// renumbered to 1002.
        /// </summary>
        private static AccessEmployee Emp(int pin, int dept, string name = "Ann", int old = 0)
        {
            return new AccessEmployee() { emp_pin = pin, old_emp_pin = old == 0 ? pin : old, emp_dept = dept, emp_firstname = name, emp_hiredate = new DateTime(2020, 3, 1) };
        }

        [Fact]
        public void DefaultConstructorOpensBelviFenDbInTheWorkingFolder()
        {
            // Puts back the connection string that other tests replaced; the file check below
            // shows the parameterless constructor then uses BelviFen.db in the working folder.
            DBHelper.ConnectString = defaultConnectString;
            // Deleting a leftover file makes the schema run on an empty database, so the count
            // below starts from the schema's own rows.
            File.Delete("BelviFen.db");
            AccessSyncData defaultSync = new AccessSyncData();
            DBHelper.CreateSQLQuery(File.ReadAllText("BelviFen.sql"), null);

            Assert.Equal(1, defaultSync.CreateEntity(List(Dept(10, 0))));
            // Two rows: the one department created here plus the default department the schema
            // inserts.
            Assert.Equal(2, DBHelper.GetEntities<Department>("from Department").Count);
            Assert.True(File.Exists("BelviFen.db"));
        }

        [Fact]
        public void EmptyListReturnsMinusOne()
        {
            // An empty list gives -1 from all three methods, against the 1 returned on success.
            Assert.Equal(-1, sync.CreateEntity(new List<Object>()));
            Assert.Equal(-1, sync.UpdateEntity(new List<Object>()));
            Assert.Equal(-1, sync.DeleteEntity(new List<Object>()));
        }

        [Theory, InlineData(false), InlineData(true)]
        public void CreateDepartmentsInsertsNewCodesAndUpdatesKnownOnes(bool batch)
        {
            List<Object> departments = List(Dept(10, 0, "Sales"), Dept(11, 10, "Sales East"));
            Assert.Equal(1, sync.CreateEntity(departments, batch));
            // Each synced department is tied to company 1.
            Assert.Equal(1L, Scalar("select company_id from hr_department where dept_code = 11"));
            // the parent was not there yet: its code stands
            Assert.Equal(10L, Scalar("select dept_parentcode from hr_department where dept_code = 11"));

            ((AccessDepartment)departments[1]).dept_name = "East";
            // A second call with the same codes updates rather than inserts: the three rows are
            // the default department plus codes 10 and 11.
            Assert.Equal(1, sync.CreateEntity(departments, batch));
            Assert.Equal(3L, Scalar("select count(*) from hr_department"));
            Assert.Equal("East", Scalar("select dept_name from hr_department where dept_code = 11"));
            // now the parent is known: its id stands
            Assert.Equal(Scalar("select id from hr_department where dept_code = 10"), Scalar("select dept_parentcode from hr_department where dept_code = 11"));
        }

        [Theory, InlineData(false), InlineData(true)]
        public void CreateEmployeesInsertsNewPinsInTheirDepartmentAndUpdatesKnownOnes(bool batch)
        {
            sync.CreateEntity(List(Dept(10, 0)));
            List<Object> employees = List(Emp(1001, 10, "Ann"));
            Assert.Equal(1, sync.CreateEntity(employees, batch));
            ((AccessEmployee)employees[0]).emp_firstname = "Anna";
            // The same pin again updates the name instead of adding a row.
            Assert.Equal(1, sync.CreateEntity(employees, batch));

            Assert.Equal(1L, Scalar("select count(*) from hr_employee"));
            // Pins are stored as text, so the integer 1001 is matched as '1001'.
            Assert.Equal("Anna", Scalar("select emp_firstname from hr_employee where emp_pin = '1001'"));
            // emp_dept is a department code: the employee's department_id points at the row whose
            // dept_code is 10.
            Assert.Equal(10L, Scalar("select d.dept_code from hr_employee e join hr_department d on d.id = e.department_id"));
        }

        [Theory, InlineData(false), InlineData(true)]
        public void CreatePunchesAddsThoseOfKnownPinsOnly(bool batch)
        {
            // Only pin 1001 is stored, so the punch for 9999 is dropped.
            sync.CreateEntity(List(Emp(1001, 1)));
            DateTime time = new DateTime(2026, 12, 1, 8, 30, 0);
            List<Object> punches = List(new AccessPunches() { emp_pin = 1001, punch_time = time, punch_state = 1, workcode = 5 },
                new AccessPunches() { emp_pin = 9999, punch_time = time });
            // The call still returns 1 even though one of the two punches was skipped.
            Assert.Equal(1, sync.CreateEntity(punches, batch));

            Punches punch = Assert.Single(DBHelper.GetEntities<Punches>("from Punches"));
            Assert.Equal("1001", punch.employee.emp_pin);
            Assert.Equal(time, punch.punch_time);
            // punch_state lands in workstate and workcode is copied; punch_type comes out as "0",
            // a value AccessPunches has no field for.
            Assert.Equal(1, punch.workstate);
            Assert.Equal("0", punch.punch_type);
            Assert.Equal(5, punch.workcode);
        }

        [Theory, InlineData(false), InlineData(true)]
        public void UpdateDepartmentsFindsTheOldCodeAndInsertsUnknownOnes(bool batch)
        {
            sync.CreateEntity(List(Dept(10, 0)));
            // Dept 20 carries old code 10, so row 10 is found, renumbered and renamed; code 30 has
            // no row under its old code and is inserted.
            Assert.Equal(1, sync.UpdateEntity(List(Dept(20, 0, "Renamed", old: 10), Dept(30, 0, "New")), batch));

            // Three rows: the default department plus codes 20 and 30, with none left at code 10.
            Assert.Equal(3L, Scalar("select count(*) from hr_department"));
            Assert.Equal("Renamed", Scalar("select dept_name from hr_department where dept_code = 20"));
            Assert.Equal("New", Scalar("select dept_name from hr_department where dept_code = 30"));
        }

        [Theory, InlineData(false), InlineData(true)]
        public void UpdateEmployeesFindsTheOldPinAndInsertsUnknownOnes(bool batch)
        {
            sync.CreateEntity(List(Dept(10, 0)));
            // The employee starts in department code 1 and is moved to code 10 by the update
            // below.
            sync.CreateEntity(List(Emp(1001, 1)));
            // 1002 with old pin 1001 renumbers the stored employee; 1003 has no row and is
            // inserted.
            Assert.Equal(1, sync.UpdateEntity(List(Emp(1002, 10, old: 1001), Emp(1003, 10)), batch));

            Assert.Equal(2L, Scalar("select count(*) from hr_employee"));
            Assert.Equal(0L, Scalar("select count(*) from hr_employee where emp_pin = '1001'"));
            Assert.Equal(2L, Scalar("select count(*) from hr_employee e join hr_department d on d.id = e.department_id where d.dept_code = 10"));
        }

        [Theory, InlineData(false), InlineData(true)]
        public void DeleteRemovesDepartmentsByCodeAndEmployeesByPin(bool batch)
        {
            sync.CreateEntity(List(Dept(10, 0), Dept(11, 0)));
            sync.CreateEntity(List(Emp(1001, 10), Emp(1002, 10)));
            // Only the code is needed to find the department row to delete.
            Assert.Equal(1, sync.DeleteEntity(List(Dept(10, 0)), batch));
            Assert.Equal(1, sync.DeleteEntity(List(Emp(1001, 10)), batch));

            Assert.Equal(0L, Scalar("select count(*) from hr_department where dept_code = 10"));
            // The default department and code 11 remain, and employee 1002 is still stored
            // although its department 10 was deleted.
            Assert.Equal(2L, Scalar("select count(*) from hr_department"));
            Assert.Equal("1002", Scalar("select emp_pin from hr_employee"));
        }

        [Theory, InlineData(false), InlineData(true)]
        public void CreateEntity2AndUpdateEntity2CopyEveryEmployeeField(bool batch)
        {
            AccessEmployee employee = new AccessEmployee()
            {
                emp_pin = 1001, old_emp_pin = 1001, emp_dept = 1, emp_firstname = "Ann", emp_lastname = "Lee",
                emp_cardNumber = "C1", emp_hiredate = new DateTime(2020, 3, 1), emp_gender = 1, emp_email = "ann@example.com",
                emp_title = "Clerk", emp_birthday = new DateTime(1990, 5, 6), emp_phone = "555-1", emp_address = "1 Main St",
                emp_firedate = new DateTime(2030, 1, 2), emp_country = "CN", emp_city = "Xiamen", emp_privilege = "0",
                emp_photo = new byte[] { 1, 2, 3 }, emp_emergencyphone1 = "555-2", emp_emergencyphone2 = "555-3",
                emp_emergencyname = "Bo", emp_emergencyaddress = "2 Main St", emp_state = "FJ", emp_postal = "361000", emp_fax = "555-4"
            };
            // CreateEntity2 and UpdateEntity2 are expected to write every employee field, which
            // AssertSavedAs checks.
            Assert.Equal(1, sync.CreateEntity2(List(employee), batch));
            AssertSavedAs(employee);

            // old_emp_pin stays 1001, so the update finds the saved row and changes its pin to
            // 1002; the Single check in AssertSavedAs shows that no second row was added.
            employee.emp_pin = 1002;
            employee.emp_title = "Manager";
            employee.emp_photo = new byte[] { 4 };
            Assert.Equal(1, sync.UpdateEntity2(List(employee), batch));
            AssertSavedAs(employee);
        }

        private static void AssertSavedAs(AccessEmployee employee)
        {
            // Fails unless exactly one employee is stored.
            Employee saved = Assert.Single(DBHelper.GetEntities<Employee>("from Employee"));
            Assert.Equal(employee.emp_pin.ToString(), saved.emp_pin);
            Assert.Equal(employee.emp_lastname, saved.emp_Name.emp_lastname);
            // Compares each AccessEmployee property whose name and type match one on Employee;
            // emp_pin (int against string) and the names, which sit in EmployeeName, fall outside
            // the loop, hence the checks above it.
            foreach (PropertyInfo property in typeof(AccessEmployee).GetProperties())
            {
                PropertyInfo target = typeof(Employee).GetProperty(property.Name);
                if (target != null && target.PropertyType == property.PropertyType)
                {
                    Assert.Equal(property.GetValue(employee), target.GetValue(saved));
                }
            }
        }

        private void Fill()
        {
            // Stores one department, one employee in it and one punch, so each clear method has
            // rows to remove.
            sync.CreateEntity(List(Dept(10, 0)));
            sync.CreateEntity(List(Emp(1001, 10)));
            sync.CreateEntity(List(new AccessPunches() { emp_pin = 1001, punch_time = DateTime.Now }));
            // Each attendance table gets one row with employee_id 1, so each of those counts
            // starts at one.
            foreach (string table in new[] { "att_day_details", "att_day_summary", "att_exceptionassign", "att_employee_shift", "att_employee_temp_shift" })
            {
                DBHelper.CreateSQLQuery("insert into " + table + " (employee_id) values (1)", null);
            }
        }

        private string Counts()
        {
            // Builds one string with spaces between groups: punches, then the five attendance
            // counts run together, then employees, departments and companies. After Fill it reads
            // "1 11111 1 2 1".
            return Scalar("select (select count(*) from att_punches) || ' ' || (select count(*) from att_day_details) || (select count(*) from att_day_summary)"
                + " || (select count(*) from att_exceptionassign) || (select count(*) from att_employee_shift) || (select count(*) from att_employee_temp_shift)"
                + " || ' ' || (select count(*) from hr_employee) || ' ' || (select count(*) from hr_department) || ' ' || (select count(*) from hr_company)").ToString();
        }

        [Fact]
        public void ClearAttLogThenEmployeeThenDepartmentEachEmptyTheirTables()
        {
            Fill();
            Assert.Equal("1 11111 1 2 1", Counts());
            // ClearAttLog empties att_punches only.
            sync.ClearAttLog();
            Assert.Equal("0 11111 1 2 1", Counts());
            // ClearEmployee empties the five attendance tables and hr_employee, and leaves
            // departments and the company.
            sync.ClearEmployee();
            Assert.Equal("0 00000 0 2 1", Counts());
            // ClearDepartment returns 1 and keeps only the row marked defaultDepartment = 1.
            Assert.Equal(1, sync.ClearDepartment());
            Assert.Equal("0 00000 0 1 1", Counts());
            Assert.Equal(1L, Scalar("select defaultDepartment from hr_department"));
        }

        [Fact]
        public void ClearAllDataLeavesWhatTheSchemaLeaves()
        {
            Fill();
            // ClearAllData ends the same as the three clears in sequence: only the default
            // department and the company remain.
            Assert.Equal(1, sync.ClearAllData());
            Assert.Equal("0 00000 0 1 1", Counts());
            Assert.Equal(1L, Scalar("select defaultDepartment from hr_department"));
        }
    }
}
