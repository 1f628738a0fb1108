using System;
using System.Xml.XPath;
using System.CodeDom.Compiler;

using ElbeRia.Common.Helpers;
using ElbeRia.Models;
using ElbeRia.Core;
using ElbeRia.Properties;

[GeneratedCode("Microsoft.VisualStudio.TextTemplating", "12.0.0.0")]
public sealed class MailMessageTemplate : TextTemplateBase
{
    private UploadItem upload;

    public MailMessageTemplate(UploadItem upload)
    {
        SetItem(upload);
    }

    public UploadItem Item()
    {
        return upload;
    }

    public void SetItem(UploadItem upload)
    {
        this.upload = upload;
    }

    public string TransformText()
    {
        for (int i = 0; i < 8; i++)
        {
            this.Write(StringResolver.GetString(-71979972));
        }
        this.Write(StringResolver.GetString(-71975627));

        Uri fileUrl = this.Item().RemoteFileUrl;
        string messageBody = this.Item().MessageBody.Replace(Environment.NewLine, StringResolver.GetString(-71975634));

        this.Write(StringResolver.GetString(-71975646));
        this.Write(this.ToStringHelper().ToStringWithCulture(DataStore.Get<FBSettings>().SmtpSendFrom));
        this.Write(StringResolver.GetString(-71975498));
        this.Write(this.ToStringHelper().ToStringWithCulture(DataStore.Get<FBSettings>().FirstName));
        this.Write(StringResolver.GetString(-71975505));
        this.Write(this.ToStringHelper().ToStringWithCulture(DataStore.Get<FBSettings>().SurName));
        this.Write(StringResolver.GetString(-71975524));
        this.Write(this.ToStringHelper().ToStringWithCulture(fileUrl));
        this.Write(StringResolver.GetString(-71976388));
        this.Write(this.ToStringHelper().ToStringWithCulture(new FileListTemplate(this.Item()).TransformText()));
        this.Write(StringResolver.GetString(-71976434));
        this.Write(this.ToStringHelper().ToStringWithCulture(messageBody));
        this.Write(StringResolver.GetString(-71976310));

        return this.GenerationEnvironment().ToString();
    }
}
