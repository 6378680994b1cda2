/*
 * An xUnit collection fixture that runs the backend and client builds with `dotnet run --no-build`
 * from the solution root, then waits until each answers over HTTPS. Both processes' stdout and
 * stderr go into string builders under a lock, so tests can read the text while it is still being
 * written. A headless Chromium is started only when a test first asks for it. Disposal quits the
 * browser and kills both process trees.
 */
using System.Diagnostics;
using System.Text;
using OpenQA.Selenium.Chrome;

namespace QuaroZo.Client.Tests;

/// <summary>
/// The stand-in backend and the client's dev server, started from their builds once for the run,
/// and one headless Chromium for the browser tests.
/// </summary>
public sealed class Stack : IAsyncLifetime
{
    public const string Backend = "https://localhost:7101";
    public const string Client = "https://localhost:7100";
    /// <summary>
    /// Walks up from the test binary folder, one parent at a time, until a folder holds
    /// QuaroZo.slnx.
    /// </summary>
    public static readonly string Root = FindRoot(AppContext.BaseDirectory);
    /// <summary>
    /// A fresh temporary folder for each run; the browser saves downloads here without prompting.
    /// </summary>
    public static readonly string Downloads = Directory.CreateTempSubdirectory("downloads").FullName;

    private readonly List<Process> processes = [];
    private readonly StringBuilder backendOutput = new();
    private ChromeDriver? browser;

    /// <summary>
    /// Created on first use, so a run with no browser tests never launches Chromium.
    /// </summary>
    public ChromeDriver Browser => browser ??= StartBrowser();

    /// <summary>
    /// What the backend wrote so far; it writes recovery codes there in place of e-mails.
    /// </summary>
    public string BackendOutput { get { lock (backendOutput) return backendOutput.ToString(); } }

    public async Task InitializeAsync()
    {
        // A server already on either port would make WaitUntilUp succeed at once against the wrong
        // process, so the run stops instead.
        foreach (var address in new[] { Backend, Client })
        {
            if (await Answers(address))
            {
                throw new InvalidOperationException($"Something already answers at {address}; stop it first.");
            }
        }

        var clientOutput = new StringBuilder();
        // The `--` sends the option to the backend rather than to dotnet; it sets access tokens to
        // last five seconds.
        processes.Add(Start("stubs/Backend", backendOutput, "-- --AccessTokenLifetime 00:00:05"));
        processes.Add(Start("src", clientOutput));
        // Indexes follow the order of the Add calls above: 0 is the backend and 1 is the client.
        await WaitUntilUp(Backend, processes[0], backendOutput);
        await WaitUntilUp(Client, processes[1], clientOutput);
    }

    public Task DisposeAsync()
    {
        browser?.Quit();
        foreach (var process in processes)
        {
            // Kills the whole tree so the app that dotnet run starts ends as well.
            process.Kill(entireProcessTree: true);
        }
        return Task.CompletedTask;
    }

    private static Process Start(string project, StringBuilder output, string arguments = "")
    {
        var process = Process.Start(new ProcessStartInfo("dotnet", $"run --no-build --project {project} {arguments}")
        {
            WorkingDirectory = Root,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        })!;
        // The handlers run on background threads while BackendOutput may read, so every access
        // locks the builder.
        process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }

    /// <summary>
    /// Fails when the server ends first, e.g. because another one holds its port.
    /// </summary>
    private static async Task WaitUntilUp(string address, Process server, StringBuilder output)
    {
        // Up to 240 tries, 500 ms apart, which is about two minutes.
        for (var i = 0; !await Answers(address); i++)
        {
            if (server.HasExited || i == 240)
            {
                throw new InvalidOperationException($"{address} did not start:\n{output}");
            }
            await Task.Delay(500);
        }
    }

    private static async Task<bool> Answers(string address)
    {
        using var client = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator });
        try
        {
            // Any response counts, even an error status; only a failed connection returns false.
            await client.GetAsync(address);
            return true;
        }
        catch (HttpRequestException)
        {
            return false;
        }
    }

    private static ChromeDriver StartBrowser()
    {
        var options = new ChromeOptions { BinaryLocation = "/usr/bin/chromium", AcceptInsecureCertificates = true };
        options.AddArguments("--headless=new", "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run",
            "--disable-background-networking", "--disable-component-update", "--disable-sync", "--ignore-certificate-errors", "--window-size=1280,1000");
        options.AddUserProfilePreference("download.default_directory", Downloads);
        options.AddUserProfilePreference("download.prompt_for_download", false);
        var service = ChromeDriverService.CreateDefaultService("/usr/bin", "chromedriver");
        service.SuppressInitialDiagnosticInformation = true;
        return new ChromeDriver(service, options, TimeSpan.FromSeconds(120));
    }

    private static string FindRoot(string directory) =>
        File.Exists(Path.Combine(directory, "QuaroZo.slnx")) ? directory : FindRoot(Path.GetDirectoryName(directory)!);
}

/// <summary>
/// Every test class in this collection shares one Stack, and xUnit runs them one after another.
/// </summary>
[CollectionDefinition(nameof(Stack))]
public class StackCollection : ICollectionFixture<Stack>
{
}
