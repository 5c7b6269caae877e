/*
 * Pushes department, employee and punch records from Access-side objects into the application's
 * database through the static DBHelper, and can also empty the attendance, employee and department
 * tables. CreateEntity, UpdateEntity and DeleteEntity check the runtime type of the first list
 * element and pass the whole list to a matching private handler. Each handler maps source objects
 * onto entities, finds any existing row by code or pin, and then updates, inserts or deletes it.
 * With batch set, some handlers first load all departments or employees into the two list fields
 * and search them in memory, while others collect their writes and send them in one batch call at
 * the end. The entity handlers return 1 or -1 from the last DBHelper write they make.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using BelviFen.Entities;
using BelviFen.Entities.HR;
using BelviFen.Entities.Terminals;
using BelviFen.AccessDataClass;
using BelviFen.BLL.System;

namespace BelviFen.AccessDataSync
{
    public class AccessSyncData
    {
        /// <summary>
        /// Cache of every Employee, replaced at the start of a batch call to AddNewEmployees,
        /// AddNewEmployees2 or AddNewPunches and searched with Find instead of querying once per
        /// record. Employees added during the same call are not put into it, so a pin inserted
        /// earlier in a batch is not found later in that batch.
        /// </summary>
        private List<Employee> employeeList = new List<Employee>();
        /// <summary>
        /// Cache of every Department, reloaded by batch adds of departments or employees and used
        /// to match department and parent codes in memory. It keeps whatever the last batch call
        /// loaded until the next batch call replaces it.
        /// </summary>
        private List<Department> departmentList = new List<Department>();

        /// <summary>
        /// Assigns DBHelper's static ConnectString before calling GetInstance, so the string is set
        /// by the time the helper is obtained. Both members are static, so the string applies to
        /// every AccessSyncData in the process, not only this one.
        /// </summary>
        public AccessSyncData(string connectString)
        {
            DBHelper.ConnectString = connectString;
            DBHelper.GetInstance();
        }

        /// <summary>
        /// Calls GetInstance without setting ConnectString, so DBHelper keeps whatever connection
        /// string was assigned earlier, for example by the other constructor.
        /// </summary>
        public AccessSyncData()
        {
            DBHelper.GetInstance();
        }


        /// <summary>
        /// 批量插入数据
        /// </summary>
        /// <param name="entityList">插入数据列表</param>
        public int CreateEntity(List<Object> entityList, bool batch = false)
        {
            int ret = -1;
            // An empty list skips dispatch and returns -1, and a null list throws on Count. Only
            // the first element's short type Name is compared, so the namespace is ignored. The
            // chosen handler's foreach casts every element, so a list that mixes types throws
            // InvalidCastException at the first element of another type. A first element of any
            // other type leaves the result at -1.
            if (entityList.Count > 0)
            {
                if (entityList[0].GetType().Name == typeof(AccessDepartment).Name)
                {
                    ret = AddNewDepartmens(entityList, batch);
                }
                else if (entityList[0].GetType().Name == typeof(AccessEmployee).Name)
                {
                    // This employee path copies only name, card number, hire date and pin.
                    // CreateEntity2 sends employees to the variant that copies the full profile.
                    ret = AddNewEmployees(entityList, batch);
                }
                else if (entityList[0].GetType().Name == typeof(AccessPunches).Name)
                {
                    // Punches can only be created here. UpdateEntity and DeleteEntity have no
                    // punch branch, so they return -1 for punch lists.
                    ret = AddNewPunches(entityList, batch);
                }
            }
            return ret;
        }

        /// <summary>
        /// 批量更新数据
        /// </summary>
        /// <param name="entityList">更新数据列表</param>
        public int UpdateEntity(List<Object> entityList, bool batch = false)
        {
            int ret = -1;
            // Uses the same first-element dispatch as CreateEntity, but handles only departments
            // and employees. Any other type, or an empty list, returns -1.
            if (entityList.Count > 0)
            {
                if (entityList[0].GetType().Name == typeof(AccessDepartment).Name)
                {
                    ret = UpdateDepartmens(entityList, batch);
                }
                else if (entityList[0].GetType().Name == typeof(AccessEmployee).Name)
                {
                    // UpdateEmployees finds an employee by old_emp_pin when the pin has changed,
                    // so this path can renumber an existing employee.
                    ret = UpdateEmployees(entityList, batch);
                }
            }
            return ret;
        }

        /// <summary>
        /// 批量删除数据
        /// </summary>
        /// <param name="entityList">删除数据列表</param>
        public int DeleteEntity(List<Object> entityList, bool batch = false)
        {
            int ret = -1;
            // Uses the same dispatch rule. Deletions match departments by dept_code and employees
            // by emp_pin, and source objects with no matching row are skipped.
            if (entityList.Count > 0)
            {
                if (entityList[0].GetType().Name == typeof(AccessDepartment).Name)
                {
                    ret = DeleteDepartmens(entityList, batch);
                }
                else if (entityList[0].GetType().Name == typeof(AccessEmployee).Name)
                {
                    ret = DeleteEmployees(entityList, batch);
                }
            }
            return ret;
        }

        /// <summary>
        /// 清空数据
        /// </summary>
        public int ClearAllData()
        {
            int ret = -1;
            // Any exception from InitializeSystem is swallowed and reported only as -1. A return
            // of 1 just means the call came back without throwing.
            try
            {
                SystemInitialization.InitializeSystem();
                ret = 1;
            }
            catch
            {
                ;
            }
            return ret;
        }

        /// <summary>
        /// 清空考勤记录
        /// </summary>
        public int ClearAttLog()
        {
            int ret = -1;

            // Deletes every punch row with no filter. The method passes back whatever
            // CreateSQLQuery returns, unchanged.
            string sql = " delete from att_punches";
            ret = DBHelper.CreateSQLQuery(sql, null);

            return ret;
        }

        /// <summary>
        /// 清空人员
        /// </summary>
        public int ClearEmployee()
        {
            // Punches are cleared first, then daily details and summaries, exception assignments
            // and both shift tables, and hr_employee last. This order removes attendance rows that
            // refer to employees before the employees themselves. Each statement overwrites ret,
            // so the return value is only the result of the final delete on hr_employee.
            int ret = this.ClearAttLog();

            string sql = " delete from att_day_details ";
            ret = DBHelper.CreateSQLQuery(sql, null);

            sql = " delete from att_day_summary ";
            ret = DBHelper.CreateSQLQuery(sql, null);

            sql = " delete from att_exceptionassign";
            ret = DBHelper.CreateSQLQuery(sql, null);

            sql = " delete from att_employee_shift ";
            ret = DBHelper.CreateSQLQuery(sql, null);

            sql = " delete from att_employee_temp_shift";
            ret = DBHelper.CreateSQLQuery(sql, null);

            sql = " delete from hr_employee";
            ret = DBHelper.CreateSQLQuery(sql, null);

            return ret;
        }

        /// <summary>
        /// 清空部门
        /// </summary>
        public int ClearDepartment()
        {
            // The filter keeps the department flagged defaultDepartment = 1, so that department
            // survives the clear. All other departments are loaded as entities for deletion.
            string sql = " from Department d where d.defaultDepartment <> 1";
            List<Department> deptList = new List<Department>(DBHelper.GetEntities<Department>(sql, null));
            // BatchDeleteEntity takes a List<Object>, so the typed list is copied element by
            // element into an object list.
            List<Object> delDeptList = new List<Object>();
            foreach (Department dept in deptList)
            {
                delDeptList.Add(dept);
            }

            // Returns 1 when the batch delete succeeds and -1 otherwise. If only the default
            // department exists, an empty list is still passed to BatchDeleteEntity.
            return (DBHelper.BatchDeleteEntity(delDeptList) ? 1 : -1);
        }

        #region 测试
        /// <summary>
        /// Works like AddNewEmployees, but copies the full profile in both the update and insert
        /// branches: contact details, address, emergency contact, photo, privilege, gender, title
        /// and dates.
        /// </summary>
        private int AddNewEmployees2(List<Object> empList, bool batch)
        {
            int ret = -1;
            List<Object> addList = new List<Object>();
            Employee aemp = null;
            // Batch mode loads all departments and employees once, so each record is then matched
            // in memory. Without batch, every record runs its own pin query and, when new, its own
            // department query.
            if (batch)
            {
                departmentList = GetAllDepartment();
                employeeList = GetAllEmployee();
            }
            foreach (AccessEmployee accessEmployee in empList)
            {
                Employee newEmployee = new Employee()
                {
                    emp_operationmode = 0,
                    emp_Name = new EmployeeName()
                };
                Department dept = null;

                if (batch)
                {
                    // Pins are compared as text here. The numeric source pin is converted to a
                    // string and compared with the stored emp_pin.
                    aemp = employeeList.Find(e => e.emp_pin == accessEmployee.emp_pin.ToString());
                }
                else
                {
                    aemp = GetEmpByPin(accessEmployee.emp_pin.ToString());
                }
                // An existing employee is written at once with UpdateEntity, even in batch mode.
                // Only new employees are collected for the insert at the end. The result of that
                // final insert replaces ret, so the method returns only the AddBatchEntity
                // outcome.
                if (aemp != null)
                {
                    aemp.emp_Name.emp_firstname = accessEmployee.emp_firstname;
                    aemp.emp_Name.emp_lastname = accessEmployee.emp_lastname;
                    aemp.emp_cardNumber = accessEmployee.emp_cardNumber;
                    // The update branch keeps only the Date part of the hire date, while the
                    // insert branch copies the hire date with its time.
                    aemp.emp_hiredate = accessEmployee.emp_hiredate.Date;
                    aemp.emp_pin = accessEmployee.emp_pin.ToString();
                    aemp.emp_gender = accessEmployee.emp_gender;
                    aemp.emp_email = accessEmployee.emp_email;
                    aemp.emp_title = accessEmployee.emp_title;
                    aemp.emp_birthday = accessEmployee.emp_birthday;
                    aemp.emp_phone = accessEmployee.emp_phone;
                    aemp.emp_address = accessEmployee.emp_address;
                    aemp.emp_firedate = accessEmployee.emp_firedate;
                    aemp.emp_country = accessEmployee.emp_country;
                    aemp.emp_city = accessEmployee.emp_city;
                    aemp.emp_privilege = accessEmployee.emp_privilege;
                    aemp.emp_photo = accessEmployee.emp_photo;
                    aemp.emp_emergencyphone1 = accessEmployee.emp_emergencyphone1;
                    aemp.emp_emergencyphone2 = accessEmployee.emp_emergencyphone2;
                    aemp.emp_emergencyname = accessEmployee.emp_emergencyname;
                    aemp.emp_emergencyaddress = accessEmployee.emp_emergencyaddress;
                    aemp.emp_state = accessEmployee.emp_state;
                    aemp.emp_postal = accessEmployee.emp_postal;
                    aemp.emp_fax = accessEmployee.emp_fax;
                    ret = (DBHelper.UpdateEntity(aemp) ? 1 : -1);
                }
                else
                {
                    if (batch)
                    {
                        // In batch mode the department is matched on emp_dept directly. The
                        // non-batch path converts emp_dept to a string, which GetDepartmentByCode
                        // parses back to an int. With no match, the new employee's department is
                        // left unset.
                        dept = departmentList.Find(dept1 => dept1.dept_code == accessEmployee.emp_dept);
                    }
                    else
                    {
                        dept = GetDepartmentByCode(accessEmployee.emp_dept.ToString());
                    }
                    if (dept != null)
                    {
                        newEmployee.department = dept;
                    }
                    newEmployee.emp_Name.emp_firstname = accessEmployee.emp_firstname;
                    newEmployee.emp_Name.emp_lastname = accessEmployee.emp_lastname;
                    newEmployee.emp_cardNumber = accessEmployee.emp_cardNumber;
                    newEmployee.emp_hiredate = accessEmployee.emp_hiredate;
                    newEmployee.emp_pin = accessEmployee.emp_pin.ToString();
                    newEmployee.emp_gender = accessEmployee.emp_gender;
                    newEmployee.emp_email = accessEmployee.emp_email;
                    newEmployee.emp_title = accessEmployee.emp_title;
                    newEmployee.emp_birthday = accessEmployee.emp_birthday;
                    newEmployee.emp_phone = accessEmployee.emp_phone;
                    newEmployee.emp_address = accessEmployee.emp_address;
                    newEmployee.emp_firedate = accessEmployee.emp_firedate;
                    newEmployee.emp_country = accessEmployee.emp_country;
                    newEmployee.emp_city = accessEmployee.emp_city;
                    newEmployee.emp_privilege = accessEmployee.emp_privilege;
                    newEmployee.emp_photo = accessEmployee.emp_photo;
                    newEmployee.emp_emergencyphone1 = accessEmployee.emp_emergencyphone1;
                    newEmployee.emp_emergencyphone2 = accessEmployee.emp_emergencyphone2;
                    newEmployee.emp_emergencyname = accessEmployee.emp_emergencyname;
                    newEmployee.emp_emergencyaddress = accessEmployee.emp_emergencyaddress;
                    newEmployee.emp_state = accessEmployee.emp_state;
                    newEmployee.emp_postal = accessEmployee.emp_postal;
                    newEmployee.emp_fax = accessEmployee.emp_fax;

                    addList.Add(newEmployee);
                }
            }

            // AddBatchEntity runs even when addList is empty, and its result is what this method
            // returns.
            ret = (DBHelper.AddBatchEntity(addList) ? 1 : -1);
            return ret;
        }

        /// <summary>
        /// Full-profile counterpart of UpdateEmployees. The parameter named employeeList hides the
        /// cache field of the same name, so inside this method the name refers to the input list.
        /// </summary>
        private int UpdateEmployees2(List<Object> employeeList, bool batch)
        {
            int ret = -1;
            List<Object> updateList = new List<Object>();
            List<Object> insertList = new List<Object>();
            int empPin;
            foreach (AccessEmployee accessEmployee in employeeList)
            {
                empPin = accessEmployee.emp_pin;
                // When the pin has changed, the employee is found by its old pin and then saved
                // with the new pin. UpdateEmployees shows a worked example.
                if (accessEmployee.old_emp_pin != empPin)
                {
                    empPin = accessEmployee.old_emp_pin;
                }

                Employee aemp = GetEmpByPin(empPin.ToString());
                // The employee and department are queried once per record even when batch is true.
                // Batch mode changes only how the writes are sent.
                Department dept = GetDepartmentByCode(accessEmployee.emp_dept.ToString());
                if (aemp != null)
                {
                    aemp.emp_Name.emp_firstname = accessEmployee.emp_firstname;
                    aemp.emp_Name.emp_lastname = accessEmployee.emp_lastname;
                    aemp.emp_cardNumber = accessEmployee.emp_cardNumber;
                    aemp.emp_hiredate = accessEmployee.emp_hiredate.Date;
                    aemp.emp_pin = accessEmployee.emp_pin.ToString();
                    aemp.emp_gender = accessEmployee.emp_gender;
                    aemp.emp_email = accessEmployee.emp_email;
                    aemp.emp_title = accessEmployee.emp_title;
                    aemp.emp_birthday = accessEmployee.emp_birthday;
                    aemp.emp_phone = accessEmployee.emp_phone;
                    aemp.emp_address = accessEmployee.emp_address;
                    aemp.emp_firedate = accessEmployee.emp_firedate;
                    aemp.emp_country = accessEmployee.emp_country;
                    aemp.emp_city = accessEmployee.emp_city;
                    aemp.emp_privilege = accessEmployee.emp_privilege;
                    aemp.emp_photo = accessEmployee.emp_photo;
                    aemp.emp_emergencyphone1 = accessEmployee.emp_emergencyphone1;
                    aemp.emp_emergencyphone2 = accessEmployee.emp_emergencyphone2;
                    aemp.emp_emergencyname = accessEmployee.emp_emergencyname;
                    aemp.emp_emergencyaddress = accessEmployee.emp_emergencyaddress;
                    aemp.emp_state = accessEmployee.emp_state;
                    aemp.emp_postal = accessEmployee.emp_postal;
                    aemp.emp_fax = accessEmployee.emp_fax;
                    if (dept != null)
                    {
                        aemp.department = dept;
                    }
                    if (batch)
                    {
                        updateList.Add(aemp);
                    }
                    else
                    {
                        ret = (DBHelper.UpdateEntity(aemp) ? 1 : -1);
                    }
                }
                else
                {
                    aemp = new Employee()
                    {
                        emp_operationmode = 0,
                        emp_Name = new EmployeeName()
                    };
                    if (dept != null)
                    {
                        aemp.department = dept;
                    }
                    aemp.emp_Name.emp_firstname = accessEmployee.emp_firstname;
                    aemp.emp_Name.emp_lastname = accessEmployee.emp_lastname;
                    aemp.emp_cardNumber = accessEmployee.emp_cardNumber;
                    aemp.emp_hiredate = accessEmployee.emp_hiredate;
                    aemp.emp_pin = accessEmployee.emp_pin.ToString();
                    aemp.emp_gender = accessEmployee.emp_gender;
                    aemp.emp_email = accessEmployee.emp_email;
                    aemp.emp_title = accessEmployee.emp_title;
                    aemp.emp_birthday = accessEmployee.emp_birthday;
                    aemp.emp_phone = accessEmployee.emp_phone;
                    aemp.emp_address = accessEmployee.emp_address;
                    aemp.emp_firedate = accessEmployee.emp_firedate;
                    aemp.emp_country = accessEmployee.emp_country;
                    aemp.emp_city = accessEmployee.emp_city;
                    aemp.emp_privilege = accessEmployee.emp_privilege;
                    aemp.emp_photo = accessEmployee.emp_photo;
                    aemp.emp_emergencyphone1 = accessEmployee.emp_emergencyphone1;
                    aemp.emp_emergencyphone2 = accessEmployee.emp_emergencyphone2;
                    aemp.emp_emergencyname = accessEmployee.emp_emergencyname;
                    aemp.emp_emergencyaddress = accessEmployee.emp_emergencyaddress;
                    aemp.emp_state = accessEmployee.emp_state;
                    aemp.emp_postal = accessEmployee.emp_postal;
                    aemp.emp_fax = accessEmployee.emp_fax;
                    if (batch)
                    {
                        insertList.Add(aemp);
                    }
                    else
                    {
                        ret = (DBHelper.AddEntity(aemp) ? 1 : -1);
                    }
                }
            }
            // In batch mode updates are sent before inserts, and ret ends as the result of
            // whichever of these ran last. Without batch, ret is the result of the last single
            // write.
            if (updateList.Count > 0)
            {
                ret = (DBHelper.BatchUpdateEntity(updateList) ? 1 : -1);
            }
            if (insertList.Count > 0)
            {
                ret = (DBHelper.AddBatchEntity(insertList) ? 1 : -1);
            }
            return ret;
        }

        /// <summary>
        /// 批量插入数据
        /// </summary>
        /// <param name="entityList">插入数据列表</param>
        public int CreateEntity2(List<Object> entityList, bool batch = false)
        {
            int ret = -1;
            // Same dispatch as CreateEntity, except that employees go to AddNewEmployees2.
            if (entityList.Count > 0)
            {
                if (entityList[0].GetType().Name == typeof(AccessDepartment).Name)
                {
                    ret = AddNewDepartmens(entityList, batch);
                }
                else if (entityList[0].GetType().Name == typeof(AccessEmployee).Name)
                {
                    ret = AddNewEmployees2(entityList, batch);
                }
                else if (entityList[0].GetType().Name == typeof(AccessPunches).Name)
                {
                    ret = AddNewPunches(entityList, batch);
                }
            }
            return ret;
        }

        /// <summary>
        /// 批量更新数据
        /// </summary>
        /// <param name="entityList">更新数据列表</param>
        public int UpdateEntity2(List<Object> entityList, bool batch = false)
        {
            int ret = -1;
            // Same dispatch as UpdateEntity, except that employees go to UpdateEmployees2.
            if (entityList.Count > 0)
            {
                if (entityList[0].GetType().Name == typeof(AccessDepartment).Name)
                {
                    ret = UpdateDepartmens(entityList, batch);
                }
                else if (entityList[0].GetType().Name == typeof(AccessEmployee).Name)
                {
                    ret = UpdateEmployees2(entityList, batch);
                }
            }
            return ret;
        }
        #endregion

        #region 操作部门方法
        /// <summary>
        /// 批量添加部门
        /// </summary>
        /// <param name="deptList">部门</param>
        /// <param name="batch">是否批量操作</param>
        private int AddNewDepartmens(List<Object> deptList, bool batch)
        {
            int ret = -1;
            List<Object> addList = new List<Object>();
            Department adept = null;
            Department pdept = null;
            // Every new department gets the first Company that GetEntityAll returns. If there is
            // no company, the department's company is null.
            Company company = getDefaultCompany();
            if (batch)
            {
                // The cache is loaded before the loop, so a parent added earlier in the same list
                // is not found, and its raw parent code is stored instead.
                departmentList = GetAllDepartment();
            }

            foreach (AccessDepartment accessDept in deptList)
            {
                Department dept = new Department()
                {
                    dept_operationmode = 0,
                    company = company
                };
                
                if (batch)
                {
                    adept = departmentList.Find(dept1 => dept1.dept_code == accessDept.dept_code);
                    pdept = departmentList.Find(dept1 => dept1.dept_code == accessDept.dept_parentcode);
                }
                else
                {
                    adept = GetDepartmentByCode(accessDept.dept_code.ToString());
                    pdept = GetDepartmentByCode(accessDept.dept_parentcode.ToString());
                }
                // An existing department is written at once with UpdateEntity, even in batch mode.
                // Only new departments wait for the batch insert at the end.
                if (adept != null)
                {
                    adept.dept_code = accessDept.dept_code;
                    adept.dept_name = accessDept.dept_name;
                    // If the parent code matches a department, dept_parentcode stores that
                    // department's id; otherwise it stores the code as given. Example: parent code
                    // 3 that belongs to a department with id 12 stores 12, and a parent code
                    // matching no department stores 3.
                    if (pdept == null)
                    {
                        adept.dept_parentcode = accessDept.dept_parentcode;
                    }
                    else
                    {
                        adept.dept_parentcode = pdept.id;
                    }
                    ret = (DBHelper.UpdateEntity(adept) ? 1 : -1);
                }
                else
                {
                    dept.dept_code = accessDept.dept_code;
                    dept.dept_name = accessDept.dept_name;
                    if (pdept == null)
                    {
                        dept.dept_parentcode = accessDept.dept_parentcode;
                    }
                    else
                    {
                        dept.dept_parentcode = pdept.id;
                    }
                    addList.Add(dept);
                }
            }
            // This runs even when addList is empty, and its result replaces any update result. The
            // method therefore returns only the insert outcome.
            ret = (DBHelper.AddBatchEntity(addList) ? 1 : -1);
            return ret;
        }

        /// <summary>
        /// 批量更新部门
        /// </summary>
        /// <param name="departmentList">部门</param>
        /// <param name="batch">是否批量操作</param>
        private int UpdateDepartmens(List<Object> departmentList, bool batch)
        {
            // The parameter named departmentList hides the cache field, so this method never reads
            // the cache and queries the database for every record.
            int ret = -1;
            List<Object> updateList = new List<Object>();
            List<Object> addList = new List<Object>();

            int deptCode;
            foreach (AccessDepartment accessDept in departmentList)
            {
                deptCode = accessDept.dept_code;
                // A changed code is handled by finding the row by old_dept_code and then writing
                // the new code into it. Example: old_dept_code 5 with dept_code 8 finds department
                // 5 and saves it as 8; when both are 8, the lookup uses 8. If no department has
                // the old code, a new department with code 8 is created.
                if (accessDept.old_dept_code != accessDept.dept_code)
                {
                    deptCode = accessDept.old_dept_code;
                }

                Department dept = GetDepartmentByCode(deptCode.ToString());
                Department pdept = GetDepartmentByCode(accessDept.dept_parentcode.ToString());
                if (dept != null)
                {
                    dept.dept_code = accessDept.dept_code;
                    dept.dept_name = accessDept.dept_name;
                    if (pdept == null)
                    {
                        dept.dept_parentcode = accessDept.dept_parentcode;
                    }
                    else
                    {
                        dept.dept_parentcode = pdept.id;
                    }
                    if (batch)
                    {
                        updateList.Add(dept);
                    }
                    else
                    {
                        ret = (DBHelper.UpdateEntity(dept) ? 1 : -1);
                    }
                }
                else
                {
                    // A department that is not found becomes a new one. getDefaultCompany is
                    // called again for each such record.
                    dept = new Department()
                    {
                        dept_operationmode = 0,
                        company = getDefaultCompany()
                    };
                    
                    dept.dept_code = accessDept.dept_code;
                    dept.dept_name = accessDept.dept_name;
                    if (pdept == null)
                    {
                        dept.dept_parentcode = accessDept.dept_parentcode;
                    }
                    else
                    {
                        dept.dept_parentcode = pdept.id;
                    }
                    if (batch)
                    {
                        addList.Add(dept);
                    }
                    else
                    {
                        ret = (DBHelper.AddEntity(dept) ? 1 : -1);
                    }
                }
            }
            // In batch mode updates are sent before inserts, and ret ends as the result of
            // whichever of these ran last. Without batch, ret reflects only the last single write.
            if (updateList.Count > 0)
            {
                ret = (DBHelper.BatchUpdateEntity(updateList) ? 1 : -1);
            }
            if (addList.Count > 0)
            {
                ret = (DBHelper.AddBatchEntity(addList) ? 1 : -1);
            }
            return ret;
        }

        /// <summary>
        /// 批量删除部门
        /// </summary>
        /// <param name="departmentList">部门</param>
        /// <param name="batch">是否批量操作</param>
        private int DeleteDepartmens(List<Object> departmentList, bool batch)
        {
            int ret = -1;
            List<Object> delList = new List<Object>();
            foreach (AccessDepartment accessDept in departmentList)
            {
                // Each department is queried by its current dept_code only. Codes with no
                // department are skipped, so ret stays -1 when none match.
                Department adept = GetDepartmentByCode(accessDept.dept_code.ToString());
                if (adept != null)
                {
                    if (batch)
                    {
                        delList.Add(adept);
                    }
                    else
                    {
                        ret = (DBHelper.DeleteEntity(adept) ? 1 : -1);
                    }
                }
            }
            // Batch mode deletes every department that was found in one call, and that call's
            // result is returned.
            if (delList.Count > 0)
            {
                ret = (DBHelper.BatchDeleteEntity(delList) ? 1 : -1);
            }

            return ret;
        }
        #endregion

        #region 操作人员方法
        /// <summary>
        /// 批量添加人员
        /// </summary>
        /// <param name="empList">人员</param>
        /// <param name="batch">是否批量操作</param>
        private int AddNewEmployees(List<Object> empList, bool batch)
        {
            int ret = -1;
            List<Object> addList = new List<Object>();
            Employee aemp = null;
            // Batch mode loads both caches once. Employees are then matched by pin text and
            // departments by code, all in memory.
            if (batch)
            {
                departmentList = GetAllDepartment();
                employeeList = GetAllEmployee();
            }
            foreach (AccessEmployee accessEmployee in empList)
            {
                Employee newEmployee = new Employee()
                {
                    emp_operationmode = 0,
                    emp_Name = new EmployeeName()
                };
                Department dept = null;

                if (batch)
                {
                    aemp = employeeList.Find(aemp1 => aemp1.emp_pin == accessEmployee.emp_pin.ToString());
                }
                else
                {
                    aemp = GetEmpByPin(accessEmployee.emp_pin.ToString());
                }
                // An employee found by pin has only name, card number, hire date (Date part only)
                // and pin overwritten, and is saved at once with UpdateEntity. All other profile
                // fields and the department stay as they were.
                if (aemp != null)
                {
                    aemp.emp_Name.emp_firstname = accessEmployee.emp_firstname;
                    aemp.emp_Name.emp_lastname = accessEmployee.emp_lastname;
                    aemp.emp_cardNumber = accessEmployee.emp_cardNumber;
                    aemp.emp_hiredate = accessEmployee.emp_hiredate.Date;
                    aemp.emp_pin = accessEmployee.emp_pin.ToString();

                    ret = (DBHelper.UpdateEntity(aemp) ? 1 : -1);
                }
                else
                {
                    // The department is looked up only for new employees. Existing employees keep
                    // their department on this path.
                    if (batch)
                    {
                        dept = departmentList.Find(dept1 => dept1.dept_code == accessEmployee.emp_dept);
                    }
                    else
                    {
                        dept = GetDepartmentByCode(accessEmployee.emp_dept.ToString());
                    }
                    if (dept != null)
                    {
                        newEmployee.department = dept;
                    }
                    newEmployee.emp_Name.emp_firstname = accessEmployee.emp_firstname;
                    newEmployee.emp_Name.emp_lastname = accessEmployee.emp_lastname;
                    newEmployee.emp_cardNumber = accessEmployee.emp_cardNumber;
                    newEmployee.emp_hiredate = accessEmployee.emp_hiredate;
                    newEmployee.emp_pin = accessEmployee.emp_pin.ToString();

                    addList.Add(newEmployee);
                }
            }

            // Runs even when addList is empty, and its result becomes the return value, replacing
            // any update result.
            ret = (DBHelper.AddBatchEntity(addList) ? 1 : -1);
            return ret;
        }

        /// <summary>
        /// 批量更新人员
        /// </summary>
        /// <param name="employeeList">人员</param>
        /// <param name="batch">是否批量操作</param>
        private int UpdateEmployees(List<Object> employeeList, bool batch)
        {
            int ret = -1;
            List<Object> updateList = new List<Object>();
            List<Object> insertList = new List<Object>();
            int empPin;
            foreach (AccessEmployee accessEmployee in employeeList)
            {
                // The row is looked up by old_emp_pin when it differs from emp_pin, and emp_pin is
                // then set to the new value, which renumbers the employee. Example: old_emp_pin
                // 101 with emp_pin 205 finds employee 101 and saves it as 205. If no employee 101
                // exists, a new employee 205 is created instead.
                empPin = accessEmployee.emp_pin;
                if (accessEmployee.old_emp_pin != empPin)
                {
                    empPin = accessEmployee.old_emp_pin;
                }

                Employee aemp = GetEmpByPin(empPin.ToString());
                // The department is reassigned only when emp_dept matches a department. Otherwise
                // an existing employee keeps its current department, and a new one gets none.
                Department dept = GetDepartmentByCode(accessEmployee.emp_dept.ToString());
                if (aemp != null)
                {
                    aemp.emp_Name.emp_firstname = accessEmployee.emp_firstname;
                    aemp.emp_Name.emp_lastname = accessEmployee.emp_lastname;
                    aemp.emp_cardNumber = accessEmployee.emp_cardNumber;
                    aemp.emp_hiredate = accessEmployee.emp_hiredate.Date;
                    aemp.emp_pin = accessEmployee.emp_pin.ToString();

                    if (dept != null)
                    {
                        aemp.department = dept;
                    }
                    if (batch)
                    {
                        updateList.Add(aemp);
                    }
                    else
                    {
                        ret = (DBHelper.UpdateEntity(aemp) ? 1 : -1);
                    }
                }
                else
                {
                    aemp = new Employee()
                    {
                        emp_operationmode = 0,
                        emp_Name = new EmployeeName()
                    };
                    if (dept != null)
                    {
                        aemp.department = dept;
                    }
                    aemp.emp_Name.emp_firstname = accessEmployee.emp_firstname;
                    aemp.emp_Name.emp_lastname = accessEmployee.emp_lastname;
                    aemp.emp_cardNumber = accessEmployee.emp_cardNumber;
                    aemp.emp_hiredate = accessEmployee.emp_hiredate;
                    aemp.emp_pin = accessEmployee.emp_pin.ToString();
                    if (batch)
                    {
                        insertList.Add(aemp);
                    }
                    else
                    {
                        ret = (DBHelper.AddEntity(aemp) ? 1 : -1);
                    }
                }
            }
            // In batch mode updates are sent before inserts, and the return value is the result of
            // whichever of these ran last.
            if (updateList.Count > 0)
            {
                ret = (DBHelper.BatchUpdateEntity(updateList) ? 1 : -1);
            }
            if (insertList.Count > 0)
            {
                ret = (DBHelper.AddBatchEntity(insertList) ? 1 : -1);
            }
            return ret;
        }

        /// <summary>
        /// 批量删除人员
        /// </summary>
        /// <param name="employeeList">人员</param>
        /// <param name="batch">是否批量操作</param>
        private int DeleteEmployees(List<Object> employeeList, bool batch)
        {
            int ret = -1;
            List<Object> delList = new List<Object>();
            foreach (AccessEmployee accessEmployee in employeeList)
            {
                // Employees are matched by the current emp_pin only. Pins with no employee are
                // skipped, so ret stays -1 when none match.
                Employee aemp = GetEmpByPin(accessEmployee.emp_pin.ToString());
                if (aemp != null)
                {
                    if (batch)
                    {
                        delList.Add(aemp);
                    }
                    else
                    {
                        ret = (DBHelper.DeleteEntity(aemp) ? 1 : -1);
                    }
                }
            }
            if (delList.Count > 0)
            {
                ret = (DBHelper.BatchDeleteEntity(delList) ? 1 : -1);
            }

            return ret;
        }
        #endregion

        #region 操作签到记录
        /// <summary>
        /// 批量添加签到记录
        /// </summary>
        /// <param name="punchList">签到记录</param>
        /// <param name="batch">是否批量操作</param>
        private int AddNewPunches(List<Object> punchList, bool batch)
        {
            int ret = -1;
            // Only the employee cache is needed for punches, so departments are not loaded here.
            if (batch)
            {
                employeeList = GetAllEmployee();
            }

            List<Object> addList = new List<Object>();
            foreach (AccessPunches accessPunch in punchList)
            {
                Employee aemp = null;
                if (batch)
                {
                    aemp = employeeList.Find(aemp1 => aemp1.emp_pin == accessPunch.emp_pin.ToString());
                }
                else
                {
                    aemp = GetEmpByPin(accessPunch.emp_pin.ToString());
                }
                // A punch whose pin matches no employee is dropped without any error, so fewer
                // punches may be saved than were passed in.
                if (aemp != null)
                {
                    Punches punch = new Punches();
                    punch.employee = aemp;
                    punch.punch_time = accessPunch.punch_time;
                    // The source punch_state is stored as workstate, and punch_type is set to the
                    // same fixed "0" for every punch added here.
                    punch.workstate = accessPunch.punch_state;
                    punch.punch_type = "0";
                    punch.workcode = accessPunch.workcode;
                    addList.Add(punch);
                }
            }

            // Punches are always written with one AddBatchEntity call, in both modes. Batch mode
            // changes only how employees are found.
            ret = (DBHelper.AddBatchEntity(addList) ? 1 : -1);
            return ret;
        }
        #endregion


        #region 公共方法
        /// <summary>
        /// Runs a parameterised query on dept_code. The string is parsed back to an int, so a
        /// non-numeric code throws FormatException. Callers treat a null result as not found.
        /// </summary>
        private Department GetDepartmentByCode(string code)
        {
            string sql = "from Department a where a.dept_code=:code";
            Hashtable ht = new Hashtable();
            ht.Add("code", int.Parse(code));
            return DBHelper.GetEntitie<Department>(sql, ht);
        }

        /// <summary>
        /// The pin is bound as an int, although the cached batch path compares emp_pin as text. A
        /// non-numeric pin throws FormatException, and callers treat null as no such employee.
        /// </summary>
        private Employee GetEmpByPin(string emp_pin)
        {
            string sql = "from Employee a where a.emp_pin=:emp_pin";
            Hashtable ht = new Hashtable();
            ht.Add("emp_pin", int.Parse(emp_pin));
            return DBHelper.GetEntitie<Employee>(sql, ht);
        }

        /// <summary>
        /// Copies the result into a List, so the cache can be searched with List.Find.
        /// </summary>
        private List<Employee> GetAllEmployee()
        {
            return new List<Employee>(DBHelper.GetEntityAll<Employee>());
        }

        /// <summary>
        /// Copies all departments into a List, so batch lookups can use Find on the departmentList
        /// field.
        /// </summary>
        private List<Department> GetAllDepartment()
        {
            return new List<Department>(DBHelper.GetEntityAll<Department>());
        }

        /// <summary>
        /// Loads every company and takes the first one, or null when there are none. Which company
        /// counts as first depends on the order GetEntityAll returns.
        /// </summary>
        private Company getDefaultCompany()
        {
            return DBHelper.GetEntityAll<Company>().FirstOrDefault();
        }

        #endregion

    }
}
