/*
 * Runs a tiny SMTP receiver on the loopback address, with a background thread accepting one client
 * at a time and keeping the text of each DATA block. The constructor starts the listener, saves
 * company 1's current SMTP parameter and points that parameter at the listener's port. Dispose
 * puts the saved value back and stops the listener, which ends the thread. Because the parameter
 * is shared, tests that use it go in the non-parallel "Correio" collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Receptor SMTP mínimo em 127.0.0.1 (porta livre) que guarda as mensagens recebidas; o
    /// parâmetro CADUSUARIOEMAILSMTP da empresa 1 passa a apontar para ele enquanto existir.
    /// </summary>
    internal sealed class CaixaPostal : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port, which is read from LocalEndpoint
        /// after Start.
        /// </summary>
        private readonly TcpListener _escuta = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<string> _mensagens = new List<string>();
        private readonly string _smtpAnterior;

        public CaixaPostal()
        {
            _escuta.Start();
            // A background thread does not keep the test process alive once the tests finish.
            new Thread(Atender) { IsBackground = true }.Start();
            // The old value is saved before it is overwritten, so Dispose can restore it. When
            // there is no such row, the saved value is an empty string.
            _smtpAnterior = Convert.ToString(Banco.Escalar("SELECT VALORPARAMETRO FROM PARAMETRO WHERE IDEMPRESA = 1 AND NOMEPARAMETRO = 'CADUSUARIOEMAILSMTP'"));
            Banco.Escalar("UPDATE PARAMETRO SET VALORPARAMETRO = ? WHERE IDEMPRESA = 1 AND NOMEPARAMETRO = 'CADUSUARIOEMAILSMTP'",
                          "127.0.0.1:" + ((IPEndPoint)_escuta.LocalEndpoint).Port);
        }

        /// <summary>As mensagens recebidas (cabeçalhos e corpo), na ordem de chegada.</summary>
        public List<string> Mensagens
        {
            // A copy is taken under the lock so callers can read it while the thread is still
            // adding messages.
            get { lock (_mensagens) return new List<string>(_mensagens); }
        }

        /// <summary>
        /// The loop only ends through an exception: the one AcceptTcpClient throws after Stop, or
        /// any failure during a conversation.
        /// </summary>
        private void Atender()
        {
            try
            {
                while (true)
                {
                    // Clients are served one after another, and the next connection is accepted
                    // only after the current conversation ends.
                    using (TcpClient cliente = _escuta.AcceptTcpClient())
                    using (NetworkStream rede = cliente.GetStream())
                    using (StreamReader leitor = new StreamReader(rede, Encoding.ASCII))
                    using (StreamWriter escritor = new StreamWriter(rede, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                        Conversar(leitor, escritor);
                }
            }
            catch (Exception)
            {
                // a escuta foi fechada
            }
        }

        private void Conversar(StreamReader leitor, StreamWriter escritor)
        {
            escritor.WriteLine("220 localhost");
            string linha;
            while ((linha = leitor.ReadLine()) != null)
            {
                string comando = linha.ToUpperInvariant();
                // The "250-" prefix marks a continuation line, so a single EHLO gets a two-line
                // reply that offers AUTH.
                if (comando.StartsWith("EHLO"))
                    escritor.Write("250-localhost\r\n250 AUTH PLAIN LOGIN\r\n");
                else if (comando.StartsWith("AUTH LOGIN"))
                {
                    // LOGIN authentication gets two 334 challenges; the line after each is read
                    // and discarded, then the login is accepted.
                    escritor.WriteLine("334 VXNlcm5hbWU6");
                    leitor.ReadLine();
                    escritor.WriteLine("334 UGFzc3dvcmQ6");
                    leitor.ReadLine();
                    escritor.WriteLine("235 ok");
                }
                else if (comando.StartsWith("AUTH"))
                    escritor.WriteLine("235 ok");
                else if (comando.StartsWith("DATA"))
                {
                    escritor.WriteLine("354 fim com .");
                    StringBuilder mensagem = new StringBuilder();
                    // The message runs until a line holding only "."; the SMTP lines before DATA
                    // are not kept.
                    while ((linha = leitor.ReadLine()) != null && linha != ".")
                        mensagem.AppendLine(linha);
                    lock (_mensagens) _mensagens.Add(mensagem.ToString());
                    escritor.WriteLine("250 ok");
                }
                else if (comando.StartsWith("QUIT"))
                {
                    escritor.WriteLine("221 tchau");
                    return;
                }
                else
                    escritor.WriteLine("250 ok");
            }
        }

        public void Dispose()
        {
            // The parameter is restored before the listener stops.
            Banco.Escalar("UPDATE PARAMETRO SET VALORPARAMETRO = ? WHERE IDEMPRESA = 1 AND NOMEPARAMETRO = 'CADUSUARIOEMAILSMTP'", _smtpAnterior);
            _escuta.Stop();
        }
    }

    /// <summary>Os testes que usam a caixa postal não rodam ao mesmo tempo (o parâmetro SMTP é um só).</summary>
    [CollectionDefinition("Correio", DisableParallelization = true)]
    public class ColecaoCorreio
    {
    }
}
