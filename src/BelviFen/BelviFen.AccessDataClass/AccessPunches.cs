/*
 * One punch from Access; it is stored only if emp_pin names a stored employee, and punch_state
 * becomes workstate.
 */
using System;

namespace BelviFen.AccessDataClass
{
    /// <summary>
    /// Access数据库中的签到记录
    /// </summary>
    public class AccessPunches
    {
        public int emp_pin { get; set; }
        public DateTime punch_time { get; set; }
        public int punch_state { get; set; }
        public int workcode { get; set; }
    }
}
