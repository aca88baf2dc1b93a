using System;
using SignIn;

namespace Autodesk.Factory.AdSSO
{
    /// <summary>Who uses the product: the id of the user signed in (none when nobody is) and the sign-in.</summary>
    public interface IUserIdentity
    {
        string UserId { get; }

        /// <summary>Signs the user in over the owner window; true when someone is signed in afterwards.</summary>
        bool Login(IntPtr ownerWindow);
    }

    /// <summary>The product's sign-in, over the sign-in service.</summary>
    public static class AdSSOWebServices
    {
        public static IUserIdentity UserIdentity { get; } = new SignInUserIdentity();

        sealed class SignInUserIdentity : IUserIdentity
        {
            public string UserId => SignInService.SignedInUserId;

            public bool Login(IntPtr ownerWindow) => UserId != null || SignInService.SignIn(ownerWindow);
        }
    }
}
