/*
 * Carries one employee as read from Access, field for field like Employee; the sync finds it by
 * emp_pin, or by old_emp_pin when updating, and places it in the department whose dept_code equals
 * emp_dept.
 */
using System;

namespace BelviFen.AccessDataClass
{
    /// <summary>
    /// Access数据库中的人员
    /// </summary>
    public class AccessEmployee
    {
        /// <summary>
        /// Integer here but stored as text in Employee.emp_pin, so 1001 becomes "1001".
        /// </summary>
        public int emp_pin { get; set; }
        /// <summary>
        /// 修改前的人员编号
        /// </summary>
        public int old_emp_pin { get; set; }
        /// <summary>
        /// 部门编号
        /// </summary>
        public int emp_dept { get; set; }
        /// <summary>
        /// First and last name go into Employee.emp_Name rather than onto Employee itself.
        /// </summary>
        public string emp_firstname { get; set; }
        public string emp_lastname { get; set; }
        public string emp_cardNumber { get; set; }
        public DateTime emp_hiredate { get; set; }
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
