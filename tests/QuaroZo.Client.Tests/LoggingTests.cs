/*
 * Checks that the client's logging setup writes entries of any category to the console with their
 * level and message. It registers the client's services on a plain service collection and captures
 * Console.Out while logging.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using QuaroZo.Client.AppServices.Search;

namespace QuaroZo.Client.Tests;

/// <summary>
/// Log entries of every category reach the ProtoLogger.
/// </summary>
public class LoggingTests
{
    [Fact]
    public void EveryCategoryReachesProtoLogger()
    {
        var services = new ServiceCollection().AddLogging();
        Program.AddServices(services, Services.Settings().Build());
        var provider = services.BuildServiceProvider();
        var written = new StringWriter();
        var console = Console.Out;
        // Console output goes to a StringWriter and is restored in finally, so a failing log call
        // can't leave later tests writing into it.
        Console.SetOut(written);
        try
        {
            provider.GetRequiredService<ILogger<SearchHandler>>().LogWarning("search {Query} failed", "catan");
            provider.GetRequiredService<ILoggerFactory>().CreateLogger("Any").LogError(new InvalidOperationException("broken"), "oops");
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Contains("Warning: search catan failed", written.ToString());
        Assert.Contains("Error: oops", written.ToString());
        // The exception passed to LogError is written with its type and message.
        Assert.Contains("System.InvalidOperationException: broken", written.ToString());
    }
}
