// A stand-in for Aspose.Email (Mail, Mime, Outlook and Outlook.Pst): only the members the suite calls.
// A message is held as a MimeKit message: .eml/MIME files are read by MimeKit, Outlook .msg files by
// MsgReader, and messages are written back as MIME. PST storage files cannot be read here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;

namespace Aspose.Email
{
    /// <summary>Licence call of the suite: records nothing and reads no file.</summary>
    public class License
    {
        /// <summary>
        /// A missing or invalid licence file raises no error here, unlike Aspose, which throws when
        /// it cannot load the licence.
        /// </summary>
        public void SetLicense(string licenseName) { }
    }

    internal static class MailFile
    {
        /// <summary>Reads a mail file: an Outlook .msg (compound file) through MsgReader, anything else as MIME.</summary>
        public static MimeMessage Read(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            if (!StandIn.TextOf.IsOle(b)) return MimeMessage.Load(new MemoryStream(b));
            using (var msg = new MsgReader.Outlook.Storage.Message(new MemoryStream(b)))
            {
                return FromMsg(msg);
            }
        }

        private static MimeMessage FromMsg(MsgReader.Outlook.Storage.Message msg)
        {
            var m = new MimeMessage();
            if (msg.Sender != null && !string.IsNullOrEmpty(msg.Sender.Email)) m.From.Add(new MailboxAddress(msg.Sender.DisplayName ?? "", msg.Sender.Email));
            foreach (var r in msg.Recipients.Where(r => !string.IsNullOrEmpty(r.Email)))
            {
                var a = new MailboxAddress(r.DisplayName ?? "", r.Email);
                // Bcc recipients end up in To here, whereas Aspose keeps them apart as Bcc.
                if (r.Type == MsgReader.Outlook.RecipientType.Cc) m.Cc.Add(a); else m.To.Add(a);
            }
            m.Subject = msg.Subject ?? "";
            DateTimeOffset? when = msg.ReceivedOn ?? msg.SentOn;
            if (when.HasValue) m.Date = when.Value;
            var builder = new BodyBuilder { TextBody = msg.BodyText };
            string html = msg.BodyHtml;
            if (html == null && msg.BodyRtf != null) html = RtfPipe.Rtf.ToHtml(msg.BodyRtf);
            builder.HtmlBody = html;
            foreach (object o in msg.Attachments)
            {
                var att = o as MsgReader.Outlook.Storage.Attachment;
                if (att != null)
                {
                    MimeEntity e = att.IsInline ? builder.LinkedResources.Add(att.FileName ?? "attachment", att.Data) : builder.Attachments.Add(att.FileName ?? "attachment", att.Data);
                    if (!string.IsNullOrEmpty(att.ContentId)) e.ContentId = att.ContentId;
                    continue;
                }
                var inner = o as MsgReader.Outlook.Storage.Message;
                if (inner != null)
                {
                    var ms = new MemoryStream();
                    FromMsg(inner).WriteTo(ms);
                    builder.Attachments.Add((inner.Subject ?? "message") + ".msg", ms.ToArray());
                }
            }
            m.Body = builder.ToMessageBody();
            return m;
        }
    }
}

namespace Aspose.Email.Mime
{
    public class HeaderCollection
    {
        private readonly MimeKit.HeaderList headers;
        internal HeaderCollection(MimeKit.HeaderList headers) { this.headers = headers; }
        public string[] AllKeys { get { return headers.Select(h => h.Field).Distinct().ToArray(); } }
        public string[] GetValues(string name) { return headers.Where(h => h.Field.Equals(name, StringComparison.OrdinalIgnoreCase)).Select(h => h.Value).ToArray(); }
    }
}

namespace Aspose.Email.Mail
{
    public enum BodyContentType { PlainText, Html }

    public class SaveOptions
    {
        /// <summary>
        /// Save ignores its options, so MHTML and EML output are the same MIME here, unlike Aspose,
        /// which writes each format its own way.
        /// </summary>
        public static SaveOptions DefaultMhtml { get; } = new SaveOptions();
        public static SaveOptions DefaultEml { get; } = new SaveOptions();
    }

    public class MailMessage
    {
        internal readonly MimeMessage m;
        private MailMessage(MimeMessage m) { this.m = m; }

        public static MailMessage Load(string filePath) { return new MailMessage(MailFile.Read(filePath)); }

        /// <summary>Writes the message as MIME, which is what MHTML is.</summary>
        public void Save(Stream stream, SaveOptions options) { m.WriteTo(stream); }

        public void Save(string fileName) { m.WriteTo(fileName); }

        public string Subject { get { return m.Subject; } set { m.Subject = value; } }
        public string HtmlBody { get { return m.HtmlBody; } }
        public bool IsBodyHtml { get { return m.HtmlBody != null; } }
        public BodyContentType BodyType { get { return m.HtmlBody != null ? BodyContentType.Html : BodyContentType.PlainText; } }
        public Mime.HeaderCollection Headers { get { return new Mime.HeaderCollection(m.Headers); } }

        /// <summary>The plain-text body; setting it replaces the text part and keeps HTML and attachments.</summary>
        public string Body
        {
            get { return m.TextBody ?? (m.HtmlBody != null ? string.Join("\n", StandIn.TextOf.Html(m.HtmlBody)) : ""); }
            set
            {
                var text = m.BodyParts.OfType<TextPart>().FirstOrDefault(p => p.IsPlain && !p.IsAttachment);
                if (text != null) text.Text = value;
                else
                {
                    var b = new BodyBuilder { TextBody = value, HtmlBody = m.HtmlBody };
                    foreach (MimeEntity a in m.Attachments) b.Attachments.Add(a);
                    m.Body = b.ToMessageBody();
                }
            }
        }
    }
}

namespace Aspose.Email.Outlook
{
    public class MapiAttachment
    {
        internal readonly MimeEntity e;
        internal MapiAttachment(MimeEntity e) { this.e = e; }

        public string FileName { get { return e.ContentDisposition?.FileName ?? e.ContentType.Name ?? ""; } }
        public string Extension { get { return Path.GetExtension(FileName); } }

        public byte[] BinaryData
        {
            get
            {
                var ms = new MemoryStream();
                if (e is MimePart) ((MimePart)e).Content.DecodeTo(ms);
                else if (e is MessagePart) ((MessagePart)e).Message.WriteTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>Only the attachment content id (0x3712, PR_ATTACH_CONTENT_ID) is known here.</summary>
        public bool TryGetPropertyString(long tag, ref string value)
        {
            if ((tag >> 16) == 0x3712 && !string.IsNullOrEmpty(e.ContentId))
            {
                value = e.ContentId;
                return true;
            }
            return false;
        }

        public void Save(string filePath) { File.WriteAllBytes(filePath, BinaryData); }
    }

    /// <summary>The message's attachments, inline ones included; clearing it removes them from the message.</summary>
    public class MapiAttachmentCollection : List<MapiAttachment> { }

    public class MapiMessage
    {
        internal readonly MimeMessage m;
        private MapiAttachmentCollection attachments;

        internal MapiMessage(MimeMessage m) { this.m = m; }

        public static MapiMessage FromFile(string fileName) { return new MapiMessage(MailFile.Read(fileName)); }

        public MapiAttachmentCollection Attachments
        {
            get
            {
                if (attachments == null)
                {
                    attachments = new MapiAttachmentCollection();
                    attachments.AddRange(m.BodyParts.Where(p => p.IsAttachment || !string.IsNullOrEmpty(p.ContentId) || p is MessagePart).Select(p => new MapiAttachment(p)));
                }
                return attachments;
            }
        }

        public string BodyHtml { get { return m.HtmlBody ?? ""; } }
        public DateTime DeliveryTime { get { return m.Date.LocalDateTime; } }

        /// <summary>Writes the message as MIME, without the attachments that were cleared.</summary>
        public void Save(string fileName)
        {
            if (attachments != null)
            {
                var keep = new HashSet<MimeEntity>(attachments.Select(a => a.e));
                var b = new BodyBuilder { TextBody = m.TextBody, HtmlBody = m.HtmlBody };
                foreach (MimeEntity p in m.BodyParts.Where(p => (p.IsAttachment || !string.IsNullOrEmpty(p.ContentId) || p is MessagePart) && keep.Contains(p))) b.Attachments.Add(p);
                m.Body = b.ToMessageBody();
            }
            m.WriteTo(fileName);
        }
    }
}

namespace Aspose.Email.Outlook.Pst
{
    public class MessageInfo { }

    public class FolderInfo
    {
        public string DisplayName { get; internal set; }
        public bool HasSubFolders { get { return false; } }
        public IEnumerable<MessageInfo> GetContents() { return Enumerable.Empty<MessageInfo>(); }
        public IEnumerable<FolderInfo> EnumerateFolders() { return Enumerable.Empty<FolderInfo>(); }
    }

    /// <summary>No served package reads PST storage, so opening one fails with that reason.</summary>
    public class PersonalStorage : IDisposable
    {
        private PersonalStorage() { }

        public static PersonalStorage FromFile(string path, bool writable)
        {
            throw new NotSupportedException("Outlook PST storage cannot be read here: " + path);
        }

        public FolderInfo RootFolder { get { return new FolderInfo(); } }
        public MapiMessage ExtractMessage(MessageInfo messageInfo) { throw new NotSupportedException(); }
        public void Dispose() { }
    }
}
