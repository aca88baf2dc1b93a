// Stand-in for the sign-in service: nobody is signed in, and no one can sign in here.
using System;

namespace SignIn
{
    public static class SignInService
    {
        /// <summary>The id of the user signed in; null, as nobody is.</summary>
        public static string SignedInUserId => null;

        /// <summary>Shows the sign-in page over the owner window; the stand-in has none, so the sign-in fails.</summary>
        public static bool SignIn(IntPtr ownerWindow) => false;
    }
}
