// Stand-in for the sign-in service (ILoginFacade): a signed-out, active user until a call signs one in.
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DeepL.Models.Account;

namespace DeepL.Stubs
{
    public class LoginFacadeStandIn : ILoginFacade
    {
        private readonly BehaviorSubject<IUser> users = new BehaviorSubject<IUser>(new User(false, TeamStatus.None, AccountProduct.Pro));

        public IUser CurrentUser => users.Value;

        public IObservable<IUser> ObserveUserChanges => users.AsObservable();

        public void SignIn(TeamStatus teamStatus, AccountProduct accountProduct) => users.OnNext(new User(true, teamStatus, accountProduct));

        public void SignOut() => users.OnNext(new User(false, TeamStatus.None, AccountProduct.Pro));

        private sealed record User(bool IsLoggedIn, TeamStatus TeamStatus, AccountProduct AccountProduct) : IUserWithIdentity
        {
            public bool IsActive => true;
        }
    }
}
