// Substituto (stand-in) das classes comuns DevExpress.Web.ASPxClasses (layout antigo):
// ContentControl (contêiner de conteúdo das abas, painéis e popups), o alinhamento vertical do popup e
// utilitários internos do substituto (leitura das linhas ligadas, guarda dos dados na sessão,
// script de postback).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace DevExpress.Web.ASPxClasses
{
    public enum PopupVerticalAlign { NotSet, Above, TopSides, Middle, WindowCenter, BottomSides, Below }

    /// <summary>Contêiner dos controles declarados numa aba, painel ou popup; desenha só os filhos.</summary>
    public class ContentControl : Control
    {
    }

    /// <summary>
    /// Coleção de ContentControl de um controle dono: cada conteúdo acrescentado vira filho do
    /// dono, para entrar na árvore da página (postback, eventos, campos do code-behind).
    /// </summary>
    public class ContentControlCollection : Collection<ContentControl>
    {
        private Control _dono;

        internal Control Dono
        {
            get { return _dono; }
            set
            {
                _dono = value;
                if (_dono != null)
                    foreach (ContentControl item in this)
                        Anexar(item);
            }
        }

        protected override void InsertItem(int index, ContentControl item)
        {
            base.InsertItem(index, item);
            Anexar(item);
        }

        private void Anexar(ContentControl item)
        {
            if (_dono != null && item != null && item.Parent != _dono)
                _dono.Controls.Add(item);
        }
    }
}

namespace DevExpress.Web.Internal
{
    /// <summary>Utilitários internos do substituto.</summary>
    internal static class DxUtil
    {
        /// <summary>As linhas (DataRow) de uma fonte de dados (DataTable), na ordem visível.</summary>
        public static object[] Extrair(object fonte)
        {
            List<object> itens = new List<object>();
            DataTable tabela = fonte as DataTable;
            if (tabela == null)
                return itens.ToArray();
            foreach (DataRowView item in tabela.DefaultView)
                itens.Add(item.Row);
            return itens.ToArray();
        }

        /// <summary>O valor de um campo de uma linha (DataRow).</summary>
        public static object Valor(object item, string campo)
        {
            DataRow linha = item as DataRow;
            if (linha == null || string.IsNullOrEmpty(campo) || !linha.Table.Columns.Contains(campo))
                return null;
            if (linha.RowState == DataRowState.Deleted)
                return linha[campo, DataRowVersion.Original];
            return linha[campo];
        }

        /// <summary>Texto de exibição de um valor (nulo vira vazio).</summary>
        public static string Texto(object valor, string formato)
        {
            if (valor == null || valor == DBNull.Value)
                return "";
            if (!string.IsNullOrEmpty(formato))
                return string.Format(CultureInfo.CurrentCulture, formato.Contains("{") ? formato : "{0:" + formato + "}", valor);
            return Convert.ToString(valor, CultureInfo.CurrentCulture);
        }

        /// <summary>Chave em texto, igual para 1, 1.0 e 1.00 (números vindos do banco como decimal).</summary>
        public static string Chave(object valor)
        {
            if (valor == null || valor == DBNull.Value)
                return "";
            if (valor is decimal || valor is double || valor is float || valor is int || valor is long || valor is short)
            {
                decimal d = Convert.ToDecimal(valor, CultureInfo.InvariantCulture);
                return (d / 1.000000000000000000000000000000000m).ToString(CultureInfo.InvariantCulture);
            }
            return Convert.ToString(valor, CultureInfo.InvariantCulture);
        }

        private static string ChaveSessao(Control c)
        {
            string pagina = c.Page != null ? c.Page.AppRelativeVirtualPath : "";
            return "DevExpressStub:" + pagina + ":" + c.UniqueID;
        }

        /// <summary>Guarda na sessão (quando houver) as linhas ligadas por último ao controle.</summary>
        public static void Guardar(Control c, object[] itens)
        {
            HttpContext ctx = HttpContext.Current;
            if (ctx != null && ctx.Session != null)
                ctx.Session[ChaveSessao(c)] = itens;
        }

        /// <summary>As linhas ligadas por último ao controle (num postback), ou null.</summary>
        public static object[] Carregar(Control c)
        {
            // Só num postback: num primeiro carregamento, dados de uma visita anterior não valem.
            if (c.Page == null || !c.Page.IsPostBack)
                return null;
            HttpContext ctx = HttpContext.Current;
            if (ctx != null && ctx.Session != null)
                return ctx.Session[ChaveSessao(c)] as object[];
            return null;
        }

        /// <summary>Chamada javascript que faz o postback do controle com o argumento.</summary>
        public static string PostBack(Control c, string argumento)
        {
            if (c.Page != null)
                return c.Page.ClientScript.GetPostBackEventReference(c, argumento);
            return "__doPostBack('" + c.UniqueID + "','" + argumento + "')";
        }

        /// <summary>Num postback parcial (UpdatePanel), registra o script no ScriptManager.</summary>
        public static void ScriptParcial(Control c, string script)
        {
            ScriptManager sm = c.Page == null ? null : ScriptManager.GetCurrent(c.Page);
            if (sm != null && sm.IsInAsyncPostBack)
                ScriptManager.RegisterStartupScript(c, c.GetType(), "dx_" + c.UniqueID, script, true);
        }

        public static string Js(string texto)
        {
            return HttpUtility.JavaScriptStringEncode(texto ?? "");
        }
    }
}
