using System;

namespace DeepL.Models.Account
{
    public interface ILoginFacade
    {
        IUser CurrentUser { get; }

        // Reports the current user at once, then each change.
        IObservable<IUser> ObserveUserChanges { get; }
    }

    public interface IUser
    {
        bool IsLoggedIn { get; }
        bool IsActive { get; }
    }

    public interface IUserWithIdentity : IUser
    {
        TeamStatus TeamStatus { get; }
        AccountProduct AccountProduct { get; }
    }

    public enum TeamStatus
    {
        None,
        Single,
        Member,
        Team,
        Admin = Team
    }

    public enum AccountProduct
    {
        Pro,
        FreeUltimate,
        ProUltimate
    }
}
