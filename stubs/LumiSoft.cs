// Stand-in for LumiSoft.Net, which no registry serves: hands its work to MimeKit and MailKit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace LumiSoft.Net.Mime
{
    public enum MediaType_enum { Text_plain, Multipart_mixed }

    public enum ContentTransferEncoding_enum { QuotedPrintable = ContentEncoding.QuotedPrintable }

    public class AddressList : InternetAddressList
    {
        public new void Parse(string addresses)
        {
            foreach (string address in addresses.Split(';'))
                if (address.Trim() != "")
                    Add(InternetAddress.Parse(address));
        }
    }

    public class MimeEntityCollection : List<MimeEntity>
    {
        public MimeEntity Add()
        {
            MimeEntity entity = new MimeEntity();
            Add(entity);
            return entity;
        }
    }

    public class MimeEntity
    {
        public AddressList To, Cc, Bcc, From;
        public string Subject, ContentType_CharSet, DataText;
        public MediaType_enum ContentType;
        public ContentTransferEncoding_enum ContentTransferEncoding;
        public readonly MimeEntityCollection ChildEntities = new MimeEntityCollection();

        internal MimeKit.MimeEntity ToMimeKit()
        {
            if (ContentType == MediaType_enum.Multipart_mixed)
            {
                Multipart multipart = new Multipart("mixed");
                ChildEntities.ForEach(child => multipart.Add(child.ToMimeKit()));
                return multipart;
            }
            TextPart text = new TextPart("plain") { ContentTransferEncoding = (ContentEncoding)ContentTransferEncoding };
            text.SetText(ContentType_CharSet, DataText);
            return text;
        }
    }

    public class Mime
    {
        public readonly MimeEntity MainEntity = new MimeEntity();

        public void ToStream(Stream stream)
        {
            MimeMessage message = new MimeMessage(MainEntity.From, MainEntity.To, MainEntity.Subject, MainEntity.ToMimeKit());
            message.Cc.AddRange(MainEntity.Cc);
            message.WriteTo(stream);
        }
    }
}

namespace LumiSoft.Net.SMTP.Client
{
    public class SMTP_Error
    {
        public string ErrorText;
    }

    public class SMTP_Client
    {
        public bool UseSmartHost;
        public string SmartHost, Username, Password;
        public int Port;
        public readonly List<SMTP_Error> Errors = new List<SMTP_Error>();

        public bool Send(string[] to, string from, Stream message)
        {
            try
            {
                using (SmtpClient client = new SmtpClient())
                {
                    // UseSmartHost is never read in this stub, so mail always goes to SmartHost
                    // and Port, unlike LumiSoft.Net, where clearing it makes the client look up
                    // the recipients' mail servers itself.
                    client.Connect(SmartHost, Port, SecureSocketOptions.None);
                    if (client.Capabilities.HasFlag(SmtpCapabilities.Authentication))
                        client.Authenticate(Username, Password);
                    client.Send(MimeMessage.Load(message), MailboxAddress.Parse(from), to.Where(address => address.Trim() != "").Select(MailboxAddress.Parse));
                    client.Disconnect(true);
                }
                return true;
            }
            catch (Exception x)
            {
                Errors.Add(new SMTP_Error { ErrorText = x.Message });
                return false;
            }
        }
    }
}
