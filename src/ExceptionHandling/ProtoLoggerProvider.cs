/*
 * Hands the same injected ProtoLogger to every logging category; disposing the provider does
 * nothing.
 */
using Microsoft.Extensions.Logging;

namespace QuaroZo.Client.ExceptionHandling
{
    public class ProtoLoggerProvider(ProtoLogger protoLogger) : ILoggerProvider, IDisposable
    {
        private readonly ProtoLogger _logger = protoLogger;

        public ILogger CreateLogger(string categoryName) => _logger;

        public void Dispose()
        {
        }
    }
}
