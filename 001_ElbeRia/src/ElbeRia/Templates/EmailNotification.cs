namespace ElbeRia.Templates {
    using System;
    using ElbeRia.Data;
    using ElbeRia.Core;
    using ElbeRia.Models;
    using ElbeRia.Helpers;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "12.0.0.0")]
    public class EmailNotification : EmailNotificationBase {
        private UploadItem _Item;


        public UploadItem Item {
            get {
                return this._Item;
            }
            set {
                this._Item = value;
            }
        }


        public EmailNotification(UploadItem item) { this.Item = item; }


        public virtual string TransformText() {
            this.Write("\n");
            this.Write("\n");
            this.Write("\n");
            this.Write("\n");
            this.Write("\n");
            this.Write("\n");
            this.Write("\n");
            this.Write("\n");
            this.Write("\n\n");

                var url = Item.RemoteFileUrl;
                var body = Item.MessageBody.Replace(Environment.NewLine, "<br/>");

            this.Write("\n\n<html>\n    <body style=\"font: 9pt arial\">\n        You have been sent some fil" +
                    "es by <a href=\"mailto:");
            this.Write(this.ToStringHelper.ToStringWithCulture(Singletons.Instance<FBSettings>().SmtpSendFrom));
            this.Write("\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(Singletons.Instance<FBSettings>().FirstName));
            this.Write("&nbsp;");
            this.Write(this.ToStringHelper.ToStringWithCulture(Singletons.Instance<FBSettings>().SurName));
            this.Write("</a>, please click below to download.<br/>\n        <br/>\n        Download Link" +
                    ": <a href=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(url));
            this.Write("\">download files</a>.<br/>\n\t\t<br/>\n        ");
            this.Write(this.ToStringHelper.ToStringWithCulture( new UploadItemFileList(Item).TransformText() ));
            this.Write("<br/>\n        <br/>\n        Powered by <a href=\"http://filesharing-product.example/\">FileBu" +
                    "cket</a>\n        <hr/>\n        <br/>\n        ");
            this.Write(this.ToStringHelper.ToStringWithCulture(body));
            this.Write("\n    </body>\n</html>");
            return this.GenerationEnvironment.ToString();
        }
    }
    
    #line default
    #line hidden
}
