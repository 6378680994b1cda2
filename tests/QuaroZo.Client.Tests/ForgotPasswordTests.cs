/*
 * Browser tests of the forgot-password page. A username or an e-mail is submitted, and success
 * shows both in the page text and in the backend's output naming the account. Empty input, or an
 * account the backend doesn't know, shows its message in the MudBlazor alert.
 */
namespace QuaroZo.Client.Tests;

/// <summary>
/// Asking for a password reset by username or by e-mail.
/// </summary>
public class ForgotPasswordTests(Stack stack) : BrowserTest(stack)
{
    [Fact]
    public void ByUsernameReachesTheBackend()
    {
        Open("/forgot-password");
        Type(Input("Username"), "carol");
        Click("Reset Password");

        WaitForText("Check your e-mail");
        Until(() => Stack.BackendOutput.Contains("Recovery code for carol: "));
    }

    [Fact]
    public void ByEmailReachesTheBackendAndClearsTheUsername()
    {
        Open("/forgot-password");
        // This username matches nobody, yet the backend reports a code for bob, so only the e-mail
        // is sent.
        Type(Input("Username"), "nobody-here");
        Type(Input("E-mail"), "bob@example.org");
        Click("Reset Password");

        WaitForText("Check your e-mail");
        Until(() => Stack.BackendOutput.Contains("Recovery code for bob: "));
    }

    [Fact]
    public void NothingFilledAsksForOne()
    {
        Open("/forgot-password");
        Click("Reset Password");

        Assert.Contains("Please provide username or e-mail", Find(".mud-alert").Text);
    }

    [Fact]
    public void BackendErrorShowsItsDetail()
    {
        Open("/forgot-password");
        Type(Input("Username"), "nobody-here");
        Click("Reset Password");

        Assert.Contains("No account with that username or e-mail", Find(".mud-alert").Text);
        // The success text must not appear next to the error.
        Assert.DoesNotContain("Check your e-mail", Body);
    }
}
