namespace Relyon.TDS.BusinessObjects
{
    public class SalarySections
    {
        public int SectionID { get; set; }
        public int Category { get; set; }
        public string SectionName { get; set; }
    }

    /// <summary>N = 0, SC = 1, VSC = 2, as the salary file writes them.</summary>
    public enum SeniorCitizen
    {
        N = 0,
        SC = 1,
        VSC = 2,
    }

    public enum TDSNonDeductionReasons
    {
        /// <summary>Tax deducted from a deductee without a valid PAN.</summary>
        NoPAN = 3,
    }
}
