using Bunit;
using Grpc.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using QuaroZo.Client.AppServices;
using QuaroZo.Client.AppStates;

namespace QuaroZo.Client.Tests;

/// <summary>
/// The services as the client's start registers and starts them, with the client's own settings,
/// in a bUnit context whose JavaScript calls are recorded. It is left to the collector rather than
/// disposed, as calls may still be under way.
/// </summary>
public sealed class Services
{
    public BunitContext Context { get; } = new();

    /// <param name="storedIdentity">What the browser holds under "ixvovel-auth" at the start.</param>
    public Services(IConfiguration? settings = null, string? storedIdentity = null)
    {
        Context.JSInterop.Mode = JSRuntimeMode.Loose;
        Context.JSInterop.Setup<string?>("localStorage.getItem", "ixvovel-auth").SetResult(storedIdentity);
        Program.AddServices(Context.Services, settings ?? Settings().Build());
        Get<AppStateLifecycleHandler>().Initialize().Wait();
    }

    public static IConfigurationBuilder Settings() =>
        new ConfigurationBuilder().AddJsonFile(Path.Combine(Stack.Root, "src/wwwroot/appsettings.json"));

    public T Get<T>() where T : notnull => Context.Services.GetRequiredService<T>();

    /// <summary>
    /// The identity that the backend's stand-in sign-in page gives, as the site stores it.
    /// </summary>
    public static string Identity(string username, string password)
    {
        using var client = new HttpClient();
        return client.GetStringAsync($"{Stack.Backend}/signin?username={username}&password={password}").Result;
    }

    /// <summary>
    /// Started signed in, as the client starts with a stored identity.
    /// </summary>
    public static Services SignIn(string username, string password) => new(storedIdentity: Identity(username, password));

    /// <summary>
    /// A new account, signed in.
    /// </summary>
    public static async Task<(Services, string)> NewUser()
    {
        var username = "user" + Guid.NewGuid().ToString("N")[..8];
        Assert.Equal(StatusCode.OK, (await new Services().Get<IUserOperations>().RegisterAsync(username, "password-1", username + "@example.org")).StatusCode);
        return (SignIn(username, "password-1"), username);
    }

    public static async Task Until(Func<Task<bool>> condition)
    {
        for (var i = 0; !await condition(); i++)
        {
            Assert.True(i < 100, "condition not met in time");
            await Task.Delay(100);
        }
    }
}
