using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Utils.Controls;

namespace Utils.Classes
{
    /// <summary>
    /// Parte web dos utilitários: ação e navegação, estado, alertas, e os controles Utils da página
    /// ligados às colunas.
    /// </summary>
    public static partial class Utilitarios
    {
        /// <summary>Nome do parâmetro da URL que leva a ação da página.</summary>
        public const string ParametroAcao = "Acao";

        #region Navegação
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

        /// <summary>
        /// Monta a URL com a ação e os parâmetros (pares chave, valor ou um Hashtable), prefixada
        /// pelo caminho da aplicação quando ainda não o tem.
        /// </summary>
        public static string Redirecionar(string url, AcoesPagina acao, params object[] parametros)
        {
            HttpContext contexto = HttpContext.Current;
            string aplicacao = contexto == null ? "/" : contexto.Request.ApplicationPath;
            if (aplicacao != "/" && !url.StartsWith(aplicacao + "/", StringComparison.OrdinalIgnoreCase))
                url = aplicacao + (url.StartsWith("/") ? "" : "/") + url;

            List<KeyValuePair<object, object>> pares = new List<KeyValuePair<object, object>>();
            pares.Add(new KeyValuePair<object, object>(ParametroAcao, (int)acao));
            if (parametros != null && parametros.Length == 1 && parametros[0] is IDictionary)
                foreach (DictionaryEntry par in (IDictionary)parametros[0])
                    pares.Add(new KeyValuePair<object, object>(par.Key, par.Value));
            else if (parametros != null)
                for (int i = 0; i + 1 < parametros.Length; i += 2)
                    pares.Add(new KeyValuePair<object, object>(parametros[i], parametros[i + 1]));

            return url + (url.Contains("?") ? "&" : "?") + string.Join("&", pares.Select(p =>
                HttpUtility.UrlEncode(Convert.ToString(p.Key)) + "=" + HttpUtility.UrlEncode(Convert.ToString(p.Value))).ToArray());
        }
        #endregion

        #region Estado
        public static void AddViewState(StateBag estado, string chave, object valor)
        {
            estado[chave] = valor;
        }

        /// <summary>Valor guardado; sem valor, o padrão, ou erro quando obrigatório.</summary>
        public static object GetViewState(StateBag estado, string chave, bool obrigatorio = false, object padrao = null)
        {
            object valor = estado[chave];
            if (valor == null && obrigatorio)
                throw new Exception("Valor '" + chave + "' não encontrado.");
            return valor ?? padrao;
        }

        public static void AddSession<T>(Page pagina, string chave, T valor)
        {
            pagina.Session[chave] = valor;
        }

        public static T GetSession<T>(Page pagina, string chave, bool obrigatorio = false)
        {
            object valor = pagina.Session[chave];
            if (valor == null && obrigatorio)
                throw new Exception("Valor '" + chave + "' não encontrado na sessão.");
            return valor == null ? default(T) : (T)valor;
        }
        #endregion

        #region Mensagens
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
        #endregion

        #region Textos
        /// <summary>Enter na caixa de texto aciona o botão.</summary>
        public static void AddEnterActionTextBox(TextBox caixa, Control botao)
        {
            caixa.Attributes["onkeydown"] = "if(event.keyCode==13){var b=document.getElementById('" + botao.ClientID +
                                            "');if(b){b.click();}return false;}";
        }

        /// <summary>Sem espaços nas pontas nem repetidos no meio.</summary>
        public static string TextoJusto(string texto)
        {
            return texto == null ? null : Regex.Replace(texto.Trim(), @"\s+", " ");
        }

        /// <summary>Só os dígitos e letras (tira a máscara: pontos, traços, barras...).</summary>
        public static string RemoveMask(string texto)
        {
            return texto == null ? null : Regex.Replace(texto, @"[^0-9A-Za-z]", "");
        }
        #endregion

        #region Controles da página
        /// <summary>Limpa os controles ligados a colunas (a habilitação fica com as regras da página).</summary>
        public static void PreparaInclusao(Page pagina)
        {
            foreach (IControleUtils controle in ControlesLigados(pagina))
                controle.Valor = string.Empty;
        }

        /// <summary>Preenche os controles com a linha (a habilitação fica com as regras da página).</summary>
        public static void PreparaAlteracao(Page pagina, DataRow linha)
        {
            PreencherControles(pagina, linha, false);
        }

        /// <summary>Preenche os controles com a linha, só para leitura.</summary>
        public static void PreparaVisualizacao(Page pagina, DataRow linha)
        {
            PreencherControles(pagina, linha, true);
        }

        /// <summary>"" quando os obrigatórios estão preenchidos; senão, a mensagem com os que faltam.</summary>
        public static string ValidaPreenchimento(Page pagina)
        {
            string[] faltam = ControlesLigados(pagina)
                .Where(c => c.Required && ((Control)c).Visible && string.IsNullOrEmpty((c.Valor ?? string.Empty).Trim()))
                .Select(c => c.NomeCampo ?? c.CampoBanco ?? ((Control)c).ID).ToArray();
            return faltam.Length == 0 ? string.Empty : "Preencha o(s) campo(s) obrigatório(s): " + string.Join(", ", faltam) + ".";
        }

        /// <summary>Valida e, quando tudo está preenchido, passa os valores dos controles à linha.</summary>
        public static string ValidaPreenchimento(Page pagina, DataRow linha)
        {
            string mensagem = ValidaPreenchimento(pagina);
            if (mensagem == string.Empty)
                PreencherLinha(pagina, linha);
            return mensagem;
        }

        /// <summary>Preenche a linha com os controles da página ligados às colunas.</summary>
        private static void PreencherLinha(Control pagina, DataRow linha)
        {
            if (pagina == null)
                return;
            foreach (IControleUtils controle in ControlesLigados(pagina))
            {
                if (!linha.Table.Columns.Contains(controle.CampoBanco))
                    continue;
                // Vazio vira nulo; numa coluna que não aceita nulo (a chave de uma inclusão) fica o que a linha já tem.
                if (!string.IsNullOrEmpty(controle.Valor))
                    linha[controle.CampoBanco] = controle.Valor.Trim();
                else if (linha.Table.Columns[controle.CampoBanco].AllowDBNull)
                    linha[controle.CampoBanco] = DBNull.Value;
            }
        }

        private static void PreencherControles(Page pagina, DataRow linha, bool desabilitar)
        {
            foreach (IControleUtils controle in ControlesLigados(pagina))
            {
                if (linha.Table.Columns.Contains(controle.CampoBanco))
                    controle.Valor = Convert.ToString(linha[controle.CampoBanco]);
                if (desabilitar)
                    controle.Enabled = false;
            }
        }

        private static IEnumerable<IControleUtils> ControlesLigados(Control raiz)
        {
            foreach (Control filho in raiz.Controls)
            {
                IControleUtils controle = filho as IControleUtils;
                if (controle != null && !string.IsNullOrEmpty(controle.CampoBanco))
                    yield return controle;
                foreach (IControleUtils neto in ControlesLigados(filho))
                    yield return neto;
            }
        }
        #endregion
    }
}
