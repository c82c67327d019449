/*
 * Plain data holder pairing a Type string with a HavalehID number.
 */
using System;

namespace LormeTor.Models
{
    public class GetTransferInfoRequest
    {
        public string Type { get; set; }
        public long HavalehID { get; set; }
    }
}
