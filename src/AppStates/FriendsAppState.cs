/*
 * Friend-list operations and user search for the UI, built on the friends list and the Self user
 * held by AccountAppState. Search mixes known friends and requests with users from a local cache,
 * and asks the server only when the cached matches look too few. The mutation methods call the
 * FriendMutator gRPC service and, on success, update the given Friend's status and the shared
 * accountAppState.friends list. On an RpcException they show an error snackbar and return
 * normally, leaving the Friend unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Kallax.Shared;
using Kallax.Shared.Interfaces;
using Kallax.Shared.Model;
using Kallax.Shared.Primitives;
using QuaroZo.Client.Auth;
using QuaroZo.Client.Utils;
using MudBlazor;
using System.Linq;
using static Kallax.Shared.FriendMutator;
using static Kallax.Shared.UserAccessor;
using QuaroZo.Client.DataStores;

namespace QuaroZo.Client.AppStates
{
	public interface IFriendsAppState
	{
		public Task<IEnumerable<Friend>> FriendsAndRequest();
		public Task<IEnumerable<Friend>> Search(string usernameQuery);
		public Task AcceptFriendRequest(Friend friend);
		public Task RejectFriendRequest(Friend friend);
		public Task RevokeFriendRequest(Friend friend);
		public Task AddFriend(Friend friend);
		public Task RemoveFriend(Friend friend);
	}

	public class FriendsAppState : AppState, IFriendsAppState
	{
		private readonly AccountAppState accountAppState;
		private readonly ISnackbar snackbarService;
		private readonly FriendMutatorClient friendMutator;
		private readonly UserAccessorClient userAccessor;
		/// <summary>
		/// Holds users already seen; Search reads it for matches and adds server results to it.
		/// </summary>
		private readonly ILocalCache<User> userCacheStore;

		public FriendsAppState(AccountAppState accountState, ISnackbar snackbar, FriendMutatorClient friendWrite, UserAccessorClient userRead, ILocalCache<User> userCache)
		{
            accountAppState = accountState;
			snackbarService = snackbar;
			friendMutator = friendWrite;
			userAccessor = userRead;
			userCacheStore = userCache;
		}

		public async Task<IEnumerable<Friend>> FriendsAndRequest()
		{
			return await accountAppState.FriendsAndRequests();
		}

		public async Task<IEnumerable<Friend>> Search(string usernameQuery)
		{
			var friendsAndPending = await accountAppState.FriendsAndRequests();
			// Users already in the friends list, in any status, plus the current user, are left
			// out of cached results so that no one appears twice and the user never finds
			// themselves.
			var excluded = friendsAndPending.Select(e => e.User.Ref).ToHashSet();
			var self = await accountAppState.Self();
			if (self != null)
			{
				excluded.Add(self.Ref);
			}

			// The server is skipped when the query is shorter than 4 characters or when
			// HasMoreThanN(9) holds for the cached matches. For example, "al" always stays local,
			// while "alice" with 3 cached matches goes on to the server search.
			if (userCacheStore.Get().Where(e => !excluded.Contains(e.Ref)).Where(e => e.Name.Contains(usernameQuery, StringComparison.OrdinalIgnoreCase)).OrderBy(e => e.Name.Length).Select(e => new Friend { User = e, Status = FriendshipStatus.Unknown }).ToList().HasMoreThanN(9) || usernameQuery.Length < 4)
			{
				// The result lists matching friends and requests first, then cached strangers with
				// status Unknown, each group ordered by name length, so shorter, closer names come
				// first.
				return friendsAndPending.Where(e => e.User.Name.Contains(usernameQuery, StringComparison.OrdinalIgnoreCase)).OrderBy(e => e.User.Name.Length).Concat(userCacheStore.Get().Where(e => !excluded.Contains(e.Ref)).Where(e => e.Name.Contains(usernameQuery, StringComparison.OrdinalIgnoreCase)).OrderBy(e => e.Name.Length).Select(e => new Friend { User = e, Status = FriendshipStatus.Unknown }).ToList());
			}

			UserAccessor_SearchRequest request = new UserAccessor_SearchRequest { UsernameSearch = usernameQuery };
			UserAccessor_SearchReply reply = await userAccessor.SearchAsync(request);
			// Server results are merged into the cache and then read back through the same filter,
			// so excluded users and self are removed from them too.
			userCacheStore.Add(reply.Values);

			return friendsAndPending.Where(e => e.User.Name.Contains(usernameQuery, StringComparison.OrdinalIgnoreCase)).OrderBy(e => e.User.Name.Length).Concat(userCacheStore.Get().Where(e => !excluded.Contains(e.Ref)).Where(e => e.Name.Contains(usernameQuery, StringComparison.OrdinalIgnoreCase)).OrderBy(e => e.Name.Length).Select(e => new Friend { User = e, Status = FriendshipStatus.Unknown }).ToList());
		}


        /// <summary>
        /// Only the status and timestamp change here; the friends list is left as it is, and the
        /// Friend object is updated in place.
        /// </summary>
        public async Task AcceptFriendRequest(Friend friend)
        {
			try
			{
				FriendMutator_Request request = new FriendMutator_Request { UserRef = friend.User.Ref };
				await friendMutator.AcceptAsync(request);
                friend.Status = FriendshipStatus.Friends;
				// The timestamp comes from the local clock, not from the server.
				friend.Timestamp = TimestampUtc.FromDateTimeUTC(DateTime.UtcNow);
            }
            catch (Grpc.Core.RpcException ex)
			{
                FailureNotification($"Cound not accept request: {ex.Status.Detail}");
            }
		}
        public async Task RejectFriendRequest(Friend friend)
        {
            try
            {
                FriendMutator_Request request = new FriendMutator_Request { UserRef = friend.User.Ref };
                await friendMutator.RejectAsync(request);
                friend.Status = FriendshipStatus.Unknown;
                // List.Remove matches elements by equality, so the list is changed only if the
                // given Friend compares equal to an element in it; if friends is null, this step
                // is skipped.
                accountAppState.friends?.Remove(friend);
            }
            catch (Grpc.Core.RpcException ex)
            {
                FailureNotification($"Cound not reject request: {ex.Status.Detail}");
            }
        }

        public async Task RevokeFriendRequest(Friend friend)
        {
            try
            {
                FriendMutator_Request request = new FriendMutator_Request { UserRef = friend.User.Ref };
                await friendMutator.RevokeAsync(request);
                friend.Status = FriendshipStatus.Unknown;
                accountAppState.friends?.Remove(friend);
            }
            catch (Grpc.Core.RpcException ex)
            {
                FailureNotification($"Cound not revoke request: {ex.Status.Detail}");
            }
        }

        public async Task AddFriend(Friend friend)
        {
            try
            {
                FriendMutator_Request request = new FriendMutator_Request { UserRef = friend.User.Ref };
                await friendMutator.AddAsync(request);
                friend.Status = FriendshipStatus.PendingOutgoing;
                friend.Timestamp = TimestampUtc.FromDateTimeUTC(DateTime.UtcNow);
                // The new outgoing request is added to the shared list, which later Search calls
                // will exclude from the cached results.
                accountAppState.friends?.Add(friend);
            }
            catch (Grpc.Core.RpcException ex)
            {
                FailureNotification($"Cound not request friendship: {ex.Status.Detail}");
            }
        }

        public async Task RemoveFriend(Friend friend)
        {
            try
            {
                FriendMutator_Request request = new FriendMutator_Request { UserRef = friend.User.Ref };
                await friendMutator.RemoveAsync(request);
                friend.Status = FriendshipStatus.Unknown;
                // The Friend object remains in use with status Unknown even after it leaves the
                // list.
                accountAppState.friends?.Remove(friend);
            }
            catch (Grpc.Core.RpcException ex)
            {
                FailureNotification($"Cound not remvove friend: {ex.Status.Detail}");
            }
        }

        /// <summary>
        /// Shows failures to the user; no exception is rethrown to the caller.
        /// </summary>
        private void FailureNotification(string msg)
        {
            snackbarService.Add(msg, Severity.Error);
        }
    }
}
