/*
 * The constructor fills a MailMessage and keeps the server and credentials. EnviarEmail opens an
 * SmtpClient, sends that message and disposes the client.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace Utils.Classes
{
    /// <summary>
    /// Envio de e-mail por SMTP. O servidor pode vir como "host" ou "host:porta"; com usuário,
    /// autentica.
    /// </summary>
    public class EmailHelper
    {
        private readonly MailMessage _mensagem = new MailMessage();
        private readonly string _smtp;
        private readonly string _usuario;
        private readonly string _senha;

        public EmailHelper(string remetente, string nomeRemetente, string destinatarios, string copia, string assunto,
                           string corpo, bool html, MailPriority prioridade, string smtp, string usuario, string senha,
                           string[] anexos)
        {
            _mensagem.From = new MailAddress(remetente, nomeRemetente);
            // MailAddressCollection.Add accepts a comma-separated list, so "first;second" becomes
            // "first,second". A null destinatarios throws here.
            _mensagem.To.Add(destinatarios.Replace(';', ','));
            if (!string.IsNullOrEmpty(copia))
                _mensagem.CC.Add(copia.Replace(';', ','));
            _mensagem.Subject = assunto;
            _mensagem.Body = corpo;
            _mensagem.IsBodyHtml = html;
            _mensagem.Priority = prioridade;
            if (anexos != null)
                foreach (string anexo in anexos)
                    _mensagem.Attachments.Add(new Attachment(anexo));
            _smtp = smtp;
            _usuario = usuario;
            _senha = senha;
        }

        public void EnviarEmail()
        {
            string[] servidor = _smtp.Split(':');
            // For "host:587" the client connects to host on port 587, and with no colon it uses
            // port 25. A non-numeric port makes int.Parse throw.
            using (SmtpClient cliente = new SmtpClient(servidor[0], servidor.Length > 1 ? int.Parse(servidor[1]) : 25))
            {
                // Credentials are set only when a user is given; otherwise the message goes out
                // without authentication.
                if (!string.IsNullOrEmpty(_usuario))
                    cliente.Credentials = new NetworkCredential(_usuario, _senha);
                cliente.Send(_mensagem);
            }
        }
    }
}
