using System.Text.RegularExpressions;
using Grpc.Core;
using QuaroZo.Client.AppServices;
using QuaroZo.Client.Auth;

namespace QuaroZo.Client.Tests;

/// <summary>
/// Registering and recovering an account.
/// </summary>
[Collection(nameof(Stack))]
public class AccountOperationTests(Stack stack)
{
    private readonly Services services = new();

    private IUserOperations Operations => services.Get<IUserOperations>();

    [Fact]
    public async Task RegistersAndResetsThePasswordWithTheRecoveryCode()
    {
        // A fresh name for each run, since registering a name that already exists is refused, as
        // the next test shows with "alice".
        var username = "user" + Guid.NewGuid().ToString("N")[..8];
        Assert.Equal(StatusCode.OK, (await Operations.RegisterAsync(username, "password-1", null!)).StatusCode);

        Assert.Equal(StatusCode.OK, (await Operations.RequestPasswordResetAsync(username, null!)).StatusCode);
        // The code appears only in the backend's output, as "Recovery code for <name>: <digits>";
        // if that line is missing, the group is empty and the reset that follows fails.
        var code = Regex.Match(stack.BackendOutput, $"Recovery code for {username}: (\\d+)").Groups[1].Value;
        Assert.Equal(StatusCode.OK, (await Operations.ResetPasswordAsync(username, "password-2", code)).StatusCode);

        Assert.Equal(StatusCode.OK, (await services.Get<IAuthService>().LoginAsync(username, "password-2")).StatusCode);
    }

    [Fact]
    public async Task BackendRefusalsComeBackAsStatus()
    {
        Assert.Equal(StatusCode.AlreadyExists, (await Operations.RegisterAsync("alice", "password-1", "a@example.org")).StatusCode);
        Assert.Equal(StatusCode.PermissionDenied, (await Operations.ResetPasswordAsync("bob", "password-2", "wrong")).StatusCode);
    }

    [Fact]
    public async Task ResetRequestWithBothFieldsIsRefusedHere()
    {
        var status = await Operations.RequestPasswordResetAsync("bob", "bob@example.org");

        Assert.Equal((StatusCode.InvalidArgument, "Please provide username or e-mail"), (status.StatusCode, status.Detail));
    }
}
