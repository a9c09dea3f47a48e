using System;
using System.Diagnostics;
using System.Web.Security;

namespace Security.Tests
{
    /// <summary>
    /// Emite o ticket de login num processo à parte (este mesmo assembly, com o seu .config): no
    /// Mono, usar FormsAuthentication no processo dos testes troca a configuração dele pela web, e
    /// as classes deixariam de achar as connection strings.
    /// </summary>
    public static class Emissor
    {
        public static int Main(string[] args)
        {
            Console.Write(FormsAuthentication.Encrypt(new FormsAuthenticationTicket(1, args[0], DateTime.Now,
                DateTime.Now.AddMinutes(80), false, args[1], "/")));
            return 0;
        }

        public static string Emitir(string login, string dados)
        {
            ProcessStartInfo inicio = new ProcessStartInfo("mono")
            {
                Arguments = "\"" + typeof(Emissor).Assembly.Location + "\" \"" + login + "\" \"" + dados + "\"",
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process processo = Process.Start(inicio))
            {
                string ticket = processo.StandardOutput.ReadToEnd();
                processo.WaitForExit();
                return ticket;
            }
        }
    }
}
