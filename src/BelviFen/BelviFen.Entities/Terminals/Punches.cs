/*
 * Stored punch linked to its Employee; workstate takes AccessPunches.punch_state, and synced
 * punches get punch_type "0".
 */
using System;
using BelviFen.Entities.HR;

namespace BelviFen.Entities.Terminals
{
    /// <summary>
    /// 签到记录
    /// </summary>
    public class Punches
    {
        public int id { get; set; }
        public Employee employee { get; set; }
        public DateTime punch_time { get; set; }
        public int workstate { get; set; }
        public string punch_type { get; set; }
        public int workcode { get; set; }
    }
}
