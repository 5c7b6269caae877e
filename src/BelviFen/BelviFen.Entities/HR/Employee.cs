/*
 * Stored employee as DBHelper maps it: the pin is text, the names sit in EmployeeName and the
 * department is a linked Department row. The other fields share names and types with
 * AccessEmployee and are copied unchanged by the full sync.
 */
using System;

namespace BelviFen.Entities.HR
{
    /// <summary>
    /// 人员
    /// </summary>
    public class Employee
    {
        public int id { get; set; }
        public int emp_operationmode { get; set; }
        public EmployeeName emp_Name { get; set; }
        /// <summary>
        /// Text form of AccessEmployee.emp_pin, so lookups compare strings such as '1001'.
        /// </summary>
        public string emp_pin { get; set; }
        public string emp_cardNumber { get; set; }
        public DateTime emp_hiredate { get; set; }
        /// <summary>
        /// Resolved from AccessEmployee.emp_dept by department code, not by id.
        /// </summary>
        public Department department { get; set; }
        public int emp_gender { get; set; }
        public string emp_email { get; set; }
        public string emp_title { get; set; }
        public DateTime? emp_birthday { get; set; }
        public string emp_phone { get; set; }
        public string emp_address { get; set; }
        public DateTime? emp_firedate { get; set; }
        public string emp_country { get; set; }
        public string emp_city { get; set; }
        public string emp_privilege { get; set; }
        public byte[] emp_photo { get; set; }
        public string emp_emergencyphone1 { get; set; }
        public string emp_emergencyphone2 { get; set; }
        public string emp_emergencyname { get; set; }
        public string emp_emergencyaddress { get; set; }
        public string emp_state { get; set; }
        public string emp_postal { get; set; }
        public string emp_fax { get; set; }
    }
}
