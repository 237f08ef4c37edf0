namespace Plugins
{
    using System;
    using System.Collections.Generic;
    using Microsoft.ApplicationInsights;
    using Microsoft.ApplicationInsights.Extensibility;

    /// <summary>
    /// Start, token refresh, new order and unhandled exception reports. No instrumentation key is
    /// set here, so nothing is sent until the default configuration supplies one.
    /// </summary>
    static class Telemetry
    {
        private static readonly TelemetryClient client = new TelemetryClient(TelemetryConfiguration.CreateDefault());

        public static void TrackEvent(string name)
        {
            client.TrackEvent(name);
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties, IDictionary<string, double> metrics)
        {
            client.TrackEvent(name, properties, metrics);
        }

        public static void TrackException(Exception exception)
        {
            client.TrackException(exception);
        }

        public static void Flush()
        {
            client.Flush();
        }
    }
}
