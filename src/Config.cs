namespace TelemetryMobileService
{
    /// <summary>
    /// Secret key and service endpoint of the backend service
    /// </summary>
    public class Config
    {
        /// <summary>
        /// Backend endpoint and its application key, held as plain fields.
        /// </summary>
        public string Service;
        public string AppKey;
    }
}
