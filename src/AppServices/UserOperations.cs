/*
 * Forwards login and logout to the wrapped IAuthService, and sends registration and
 * password-recovery requests through the UserAccountMutator gRPC client. Each account call builds
 * a request, awaits the client and turns the outcome into a Status: DefaultSuccess when the call
 * completes, or the Status carried by an RpcException. Exceptions of any other type are not caught
 * and reach the caller.
 */
using Kallax.Shared;
using QuaroZo.Client.Auth;
using Grpc.Core;
using System.Threading.Tasks;
using static Kallax.Shared.UserAccountMutator;

namespace QuaroZo.Client.AppServices
{
	public interface IUserOperations
	{
		public Task<Status> RegisterAsync(string username, string password, string email);
		public Task<Status> RequestPasswordResetAsync(string username, string email);
		public Task<Status> ResetPasswordAsync(string username, string newPassword, string recoveryCode);
	}

	public class UserOperations : IUserOperations, IAuthService
	{
		private readonly IAuthService authenticator;
		private readonly UserAccountMutatorClient userAccountClient;

		public UserOperations(IAuthService auth, UserAccountMutatorClient client)
		{
			authenticator = auth;
			userAccountClient = client;
		}

		public Task<Status> LoginAsync(string username, string password)
		{
			return authenticator.LoginAsync(username, password);
		}

		public Task LogoutAsync()
		{
			return authenticator.LogoutAsync();
		}

		public async Task<Status> RegisterAsync(string username, string password, string email)
		{
			// The password is sent as the result of AppClientAuthenticator.HexHash, not as typed;
			// when email is null the Email field is not assigned at all.
			UserAccountMutator_RegisterRequest request = email != null ? new UserAccountMutator_RegisterRequest { Username = username, Password = AppClientAuthenticator.HexHash(password), Email = email } : new UserAccountMutator_RegisterRequest { Username = username, Password = AppClientAuthenticator.HexHash(password) };
			try
			{
				await userAccountClient.RegisterAsync(request);
				return Status.DefaultSuccess;
			}
			catch (RpcException e)
			{
				// Server-side failures become a returned Status instead of an exception, so
				// callers must check the status code.
				return e.Status;
			}
		}

		public async Task<Status> RequestPasswordResetAsync(string username, string email)
		{
			// Exactly one of username or email must be non-null; for example ("bob", null) sends a
			// username request, while ("bob", "b@x") or (null, null) give no request. An empty
			// string counts as provided.
			UserAccountMutator_RecoverRequest? request = username != null && email == null ? new UserAccountMutator_RecoverRequest { Username = username } : username == null && email != null ? new UserAccountMutator_RecoverRequest { Email = email } : null;
			// Rejected here without any network call.
			if (request == null) return new Status(StatusCode.InvalidArgument, "Please provide username or e-mail");

			try
			{
				await userAccountClient.RecoverAccountAsync(request);
				return Status.DefaultSuccess;
			}
			catch (RpcException e)
			{
				return e.Status;
			}
		}

		public async Task<Status> ResetPasswordAsync(string username, string newPassword, string recoveryCode)
		{
			// The new password is passed through HexHash in the same way as during registration,
			// so both requests send it in the same form.
			UserAccountMutator_ResetPasswordRequest request = new UserAccountMutator_ResetPasswordRequest { Username = username, Password = AppClientAuthenticator.HexHash(newPassword), RecoveryCode = recoveryCode };
			try
			{
				await userAccountClient.ResetPasswordAsync(request);
				return Status.DefaultSuccess;
			}
			catch (RpcException e)
			{
				return e.Status;
			}
		}
	}
}
