namespace LormeTor.Models
{
    /// <summary>
    /// Plain data holder for a SHABA string, first and last name, amount, source account, type code
    /// and description; HType defaults to "HAVALEH_SHABA".
    /// </summary>
    public class ShabaHavalehRequset
    {
        public string SHABA { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public long Price { get; set; }
        public long HesabID { get; set; }
        public int HesabType { get; set; }
        public string Description { get; set; }
        public string HType { get; set; } = "HAVALEH_SHABA";
    }
}
