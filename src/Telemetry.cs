namespace TelemetryMobileService
{
    /// <summary>
    /// One sensor reading, as a row of the service's Telemetry table
    /// </summary>
    public class Telemetry
    {
        /// <summary>
        /// Id of the row, given by the service when the reading is inserted.
        /// </summary>
        public string Id { get; set; }

        public string Sensor { get; set; }

        public int Value { get; set; }

        public bool Complete { get; set; }
    }
}
