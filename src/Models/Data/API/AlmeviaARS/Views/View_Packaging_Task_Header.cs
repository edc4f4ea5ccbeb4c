/*
 * Read-only view row for a packaging task header; ScheduledDate is nullable, so a task without a
 * scheduled date deserializes as null.
 */
using System;
namespace WelteNor.Models.Data.API.AlmeviaARS.Views
{
    public class View_Packaging_Task_Header
    {
        public string Task_ID { get; set; }
        public string Bin { get; set; }
        public string Rush { get; set; }
        public string Part_Number { get; set; }
        public DateTime? ScheduledDate { get; set; }
    }
}
