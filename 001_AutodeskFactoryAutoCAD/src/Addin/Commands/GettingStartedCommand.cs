/*
 * Base for commands that open a web page. Each subclass passes a UriType to the constructor.
 * OnExecute resolves that type to a fixed address with GetUriFullPath and hands the string to
 * Process.Start; the document argument is not used.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Diagnostics;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal class GettingStartedCommand : AddinCommand
    {
        public GettingStartedCommand(UriType uriType)
        {
            this.UriType = uriType;
        }

        public UriType UriType { get; private set; }

        protected override void OnExecute(Document mdiActiveDocument)
        {
            LaunchUri(GetUriFullPath(this.UriType));
        }

        static string GetUriFullPath(UriType uriType)
        {
            // Five UriType values have addresses. Any other value yields String.Empty, which is
            // still handed to LaunchUri.
            switch (uriType)
            {
                case UriType.eFacebookUri:
                    return @"http://www.facebook.com/home.php?#!/pages/Sample-Product-Page/000000000000000";
                case UriType.eTwitterUri:
                    return @"http://twitter.com/sample_product";
                case UriType.eYouTubeUri:
                    return @"http://www.youtube.com/user/SampleProduct";
                case UriType.eDiscussionForumUri:
                    return @"http://www.vendor.example/discussiongroup-product";
                case UriType.eIdeaStationUri:
                    return @"http://vendor.example/product_ideastation";
            }
            return String.Empty;
        }

        static void LaunchUri(string Uri)
        {
            Process.Start(Uri);
        }
    }
}
