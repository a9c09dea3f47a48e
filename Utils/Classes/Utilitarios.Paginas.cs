using System;
using System.Web;
using System.Web.UI;

namespace Utils.Classes
{
    /// <summary>
    /// Parte web dos utilitários: ação da página, alertas e mensagens de erro.
    /// </summary>
    public static partial class Utilitarios
    {
        /// <summary>Nome do parâmetro da URL que leva a ação da página.</summary>
        public const string ParametroAcao = "Acao";

        /// <summary>Ação levada na URL; sem ação (ou fora de uma requisição), Nenhum.</summary>
        public static AcoesPagina GetAcao()
        {
            HttpContext contexto = HttpContext.Current;
            string acao = contexto == null ? null : contexto.Request.QueryString[ParametroAcao];
            AcoesPagina valor;
            if (string.IsNullOrEmpty(acao) || !Enum.TryParse(acao, true, out valor))
                return AcoesPagina.Nenhum;
            return valor;
        }

        /// <summary>Mostra a mensagem num alert quando a página do controle for desenhada.</summary>
        public static void Alerta(Control controle, string mensagem)
        {
            Page pagina = controle as Page ?? (controle == null ? null : controle.Page);
            if (pagina == null)
                return;
            string texto = HttpUtility.JavaScriptStringEncode(mensagem ?? string.Empty);
            pagina.ClientScript.RegisterStartupScript(typeof(Utilitarios), "alerta" + Guid.NewGuid().ToString("N"),
                "alert('" + texto + "');", true);
        }

        /// <summary>Texto mostrado ao usuário para uma exceção.</summary>
        public static string MensagemErro(Exception erro)
        {
            while (erro.InnerException != null)
                erro = erro.InnerException;
            return erro.Message;
        }
    }
}
