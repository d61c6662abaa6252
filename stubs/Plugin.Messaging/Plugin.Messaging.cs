/*
 * Stand-in for the Xam.Plugins.Messaging package (not served here): the phone's dialer, mail and SMS
 * apps. Only the members that ContatoPage calls; each call writes to standard output what the phone
 * would do.
 */
using System;

namespace Plugin.Messaging
{
    public static class MessagingPlugin
    {
        public static PhoneDialer PhoneDialer { get; } = new PhoneDialer();
        public static EmailMessenger EmailMessenger { get; } = new EmailMessenger();
        public static SmsMessenger SmsMessenger { get; } = new SmsMessenger();
    }

    public class PhoneDialer
    {
        /// <summary>
        /// Always true in this stub, like CanSendSms below; in the plugin these report whether the
        /// device can place calls or send texts.
        /// </summary>
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number, string name = null)
        {
            Console.WriteLine("[telefone] discando " + number + (string.IsNullOrEmpty(name) ? "" : " (" + name + ")"));
        }
    }

    public class SmsMessenger
    {
        public bool CanSendSms => true;

        public void SendSms(string recipient, string message)
        {
            Console.WriteLine("[sms] para " + recipient + ": " + message);
        }
    }

    public class EmailMessenger
    {
        public void SendEmail(EmailMessage message)
        {
            Console.WriteLine("[e-mail] para " + message.To + ", assunto \"" + message.Subject + "\": " + message.Body);
        }
    }

    public class EmailMessage
    {
        public string To { get; internal set; }
        public string Subject { get; internal set; }
        public string Body { get; internal set; }
    }

    public class EmailMessageBuilder
    {
        readonly EmailMessage message = new EmailMessage();

        public EmailMessageBuilder To(string to) { message.To = to; return this; }
        public EmailMessageBuilder Subject(string subject) { message.Subject = subject; return this; }
        public EmailMessageBuilder BodyAsHtml(string body) { message.Body = body; return this; }
        public EmailMessage Build() => message;
    }
}
