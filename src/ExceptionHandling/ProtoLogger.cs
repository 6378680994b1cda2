using Microsoft.Extensions.Logging;

namespace QuaroZo.Client.ExceptionHandling
{
    /// <summary>
    /// Writes each entry to the console with its level, and its exception when it has one.
    /// </summary>
    public class ProtoLogger : ILogger
    {
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            Console.WriteLine($"{logLevel}: {formatter(state, exception)}");
            if (exception != null)
            {
                Console.WriteLine(exception);
            }
        }
    }
}
