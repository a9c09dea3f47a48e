using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace Security.Tests
{
    /// <summary>
    /// Usa o programa no ar (scripts/web.sh) como um navegador: guarda cookies, envia os campos
    /// ocultos do formulário de volta e segue redirecionamentos.
    /// </summary>
    internal class Navegador
    {
        private readonly CookieContainer _cookies;
        private readonly HttpClient _cliente;
        public static readonly Uri Endereco = new Uri("http://127.0.0.1:" + (Environment.GetEnvironmentVariable("WEB_PORT") ?? "8080"));

        public string Html { get; private set; }
        /// <summary>O HTML com as entidades decodificadas, para procurar textos.</summary>
        public string Texto { get; private set; }
        public Uri Url { get; private set; }
        public HttpStatusCode Status { get; private set; }
        public string TipoConteudo { get; private set; }

        public Navegador() : this(new CookieContainer())
        {
        }

        private Navegador(CookieContainer cookies)
        {
            _cookies = cookies;
            _cliente = new HttpClient(new HttpClientHandler { CookieContainer = _cookies, AllowAutoRedirect = true });
            _cliente.Timeout = TimeSpan.FromMinutes(3);
        }

        /// <summary>Outra aba deste navegador: os mesmos cookies (a mesma sessão), com a sua própria página.</summary>
        public Navegador NovaAba()
        {
            return new Navegador(_cookies);
        }

        /// <summary>Entra como o usuário teria entrado: com o ticket que o login emitiria.</summary>
        public static Navegador Autenticado(string alteraSenha = "N", int idUsuario = 1, string login = "admin", int idEmpresa = 1)
        {
            Navegador navegador = new Navegador();
            string dados = "idModulo=ControleAcesso&idUsuario=" + idUsuario + "&NomeCompleto=ADMINISTRADOR&AlteraSenha=" + alteraSenha +
                           "&idEmpresa=" + idEmpresa + "&nomeEmpresa=EMPRESA PADRAO&dataHoraLogon=" + DateTime.Now;
            navegador.DefinirCookie(".SECURITYAUTH", Emissor.Emitir(login, dados));
            return navegador;
        }

        public void DefinirCookie(string nome, string valor)
        {
            _cookies.Add(Endereco, new Cookie(nome, valor, "/"));
        }

        public string Cookie(string nome)
        {
            Cookie cookie = _cookies.GetCookies(Endereco).Cast<Cookie>().FirstOrDefault(c => c.Name == nome);
            return cookie == null ? null : cookie.Value;
        }

        public string Abrir(string caminho)
        {
            return Responder(_cliente.GetAsync(new Uri(Endereco, caminho)).Result);
        }

        /// <summary>Posta o formulário da página atual com os campos dados (e os ocultos dela).</summary>
        public string Postar(IDictionary<string, string> campos)
        {
            Dictionary<string, string> formulario = CamposDoFormulario();
            foreach (var campo in campos)
                formulario[campo.Key] = campo.Value;
            string acao = WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            return Responder(_cliente.PostAsync(new Uri(Url, acao), new FormUrlEncodedContent(formulario)).Result);
        }

        /// <summary>Clica num botão de imagem (envia NOME.x/NOME.y).</summary>
        public string ClicarImagem(string nome, IDictionary<string, string> campos = null)
        {
            Dictionary<string, string> todos = new Dictionary<string, string>(campos ?? new Dictionary<string, string>());
            todos[nome + ".x"] = "1";
            todos[nome + ".y"] = "1";
            return Postar(todos);
        }

        /// <summary>Dispara um __doPostBack(alvo, argumento).</summary>
        public string PostBack(string alvo, string argumento = "")
        {
            return Postar(new Dictionary<string, string> { { "__EVENTTARGET", alvo }, { "__EVENTARGUMENT", argumento } });
        }

        /// <summary>Clica no link de postback com o texto dado (menus, comandos de grade).</summary>
        public string ClicarLink(string texto)
        {
            Match m = Regex.Match(WebUtility.HtmlDecode(Html), "__doPostBack\\('([^']*)','([^']*)'\\)\"[^>]*>" + Regex.Escape(texto) + "<");
            if (!m.Success)
                throw new Exception("Link " + texto + " não encontrado em " + Url);
            return PostBack(m.Groups[1].Value, m.Groups[2].Value);
        }

        /// <summary>O atributo "name" do elemento cujo id termina em idControle.</summary>
        public string Nome(string idControle)
        {
            Match m = Regex.Match(Html, "<[^>]*\\bname=\"([^\"]*" + Regex.Escape(idControle) + ")\"");
            if (!m.Success)
                throw new Exception("Controle " + idControle + " não encontrado em " + Url);
            return m.Groups[1].Value;
        }

        /// <summary>
        /// Os campos que o navegador enviaria além dos ocultos: caixas de texto, opções marcadas e a
        /// opção escolhida de cada lista, menos os desabilitados.
        /// </summary>
        public Dictionary<string, string> CamposVisiveis()
        {
            Dictionary<string, string> campos = new Dictionary<string, string>();
            Func<string, string, string> atributo = (tag, nome) => WebUtility.HtmlDecode(Regex.Match(tag, "\\b" + nome + "=\"([^\"]*)\"").Groups[1].Value);
            foreach (Match m in Regex.Matches(Html, "<input[^>]*type=\"(text|radio|checkbox)\"[^>]*>"))
                if (!m.Value.Contains("disabled") && (m.Groups[1].Value == "text" || m.Value.Contains("checked")))
                    campos[atributo(m.Value, "name")] = atributo(m.Value, "value");
            foreach (Match m in Regex.Matches(Html, "(<select[^>]*>)(.*?)</select>", RegexOptions.Singleline))
            {
                Match opcao = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*>");
                if (!m.Groups[1].Value.Contains("disabled"))
                    campos[atributo(m.Groups[1].Value, "name")] = atributo((opcao.Success ? opcao : Regex.Match(m.Groups[2].Value, "<option[^>]*>")).Value, "value");
            }
            return campos;
        }

        private Dictionary<string, string> CamposDoFormulario()
        {
            Dictionary<string, string> campos = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>"))
            {
                string nome = Regex.Match(m.Value, "name=\"([^\"]*)\"").Groups[1].Value;
                campos[nome] = WebUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value);
            }
            return campos;
        }

        private string Responder(HttpResponseMessage resposta)
        {
            Status = resposta.StatusCode;
            TipoConteudo = Convert.ToString(resposta.Content.Headers.ContentType);
            Url = resposta.RequestMessage.RequestUri;
            Html = resposta.Content.ReadAsStringAsync().Result;
            Texto = WebUtility.HtmlDecode(Html);
            return Html;
        }
    }
}
