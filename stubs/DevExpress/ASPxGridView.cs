// Substituto (stand-in) da grade DevExpress ASPxGridView (layout antigo, DevExpress.Web.ASPxGridView):
// controle de servidor simples que desenha as linhas ligadas numa tabela HTML com as colunas
// declaradas na marcação, guarda a linha focada (campo oculto, clique na linha) e as linhas
// marcadas (caixa de seleção por linha), serve GetDataRow/GetRowValues mesmo num postback sem
// novo DataBind (as linhas ligadas por último ficam na sessão) e faz a edição na linha
// (Editar/Atualizar/Cancelar), disparando RowUpdating.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Data;
using DevExpress.Web.Internal;

namespace DevExpress.Web.ASPxGridView
{
    /// <summary>Coluna da grade (não é controle; declarada em &lt;Columns&gt;).</summary>
    [ParseChildren(true)]
    public abstract class GridViewColumn
    {
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public Unit Width { get; set; }
    }

    public class GridViewColumnCollection : Collection<GridViewColumn>
    {
    }

    /// <summary>Coluna ligada a um campo. Editável na linha quando não ReadOnly.</summary>
    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }
        public bool ReadOnly { get; set; }
        /// <summary>Formato de exibição, "{0:dd/MM/yyyy}" ou só "dd/MM/yyyy".</summary>
        public string DisplayFormatString { get; set; }

        internal virtual string TextoExibicao(object valor)
        {
            return HttpUtility.HtmlEncode(DxUtil.Texto(valor, DisplayFormatString));
        }

        internal virtual void DesenhaEditor(HtmlTextWriter w, string nome, object valor)
        {
            w.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            w.AddAttribute(HtmlTextWriterAttribute.Name, nome);
            w.AddAttribute(HtmlTextWriterAttribute.Value, DxUtil.Texto(valor, null));
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
        }

        internal virtual string LeEditor(NameValueCollection form, string nome)
        {
            return form[nome];
        }
    }

    public class GridViewDataTextColumn : GridViewDataColumn
    {
    }

    public class GridViewDataDateColumn : GridViewDataColumn
    {
        internal override string TextoExibicao(object valor)
        {
            if (string.IsNullOrEmpty(DisplayFormatString) && valor is DateTime)
                return HttpUtility.HtmlEncode(((DateTime)valor).ToString("d", CultureInfo.CurrentCulture));
            return base.TextoExibicao(valor);
        }
    }

    /// <summary>Coluna de caixa de seleção: marcada quando o valor é ValueChecked (padrão "1").</summary>
    public class GridViewDataCheckColumn : GridViewDataColumn
    {
        public string ValueChecked { get; set; } = "1";
        public string ValueUnchecked { get; set; } = "0";

        private bool Marcado(object valor)
        {
            if (valor is bool)
                return (bool)valor;
            return DxUtil.Chave(valor) == ValueChecked;
        }

        internal override string TextoExibicao(object valor)
        {
            return "<input type=\"checkbox\" disabled=\"disabled\"" + (Marcado(valor) ? " checked=\"checked\"" : "") + " />";
        }

        internal override void DesenhaEditor(HtmlTextWriter w, string nome, object valor)
        {
            w.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
            w.AddAttribute(HtmlTextWriterAttribute.Name, nome);
            w.AddAttribute(HtmlTextWriterAttribute.Value, ValueChecked);
            if (Marcado(valor))
                w.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
        }

        internal override string LeEditor(NameValueCollection form, string nome)
        {
            return form[nome] != null ? ValueChecked : ValueUnchecked;
        }
    }

    /// <summary>Coluna de lista: exibe o Text do item cujo Value é o valor; edita com um &lt;select&gt;.</summary>
    public class GridViewDataComboBoxColumn : GridViewDataColumn
    {
        private readonly ListItemCollection _items = new ListItemCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListItemCollection Items { get { return _items; } }

        internal override string TextoExibicao(object valor)
        {
            ListItem item = _items.FindByValue(DxUtil.Chave(valor));
            return item != null ? HttpUtility.HtmlEncode(item.Text) : base.TextoExibicao(valor);
        }

        internal override void DesenhaEditor(HtmlTextWriter w, string nome, object valor)
        {
            string atual = DxUtil.Chave(valor);
            w.AddAttribute(HtmlTextWriterAttribute.Name, nome);
            w.RenderBeginTag(HtmlTextWriterTag.Select);
            foreach (ListItem item in _items)
            {
                w.AddAttribute(HtmlTextWriterAttribute.Value, item.Value);
                if (item.Value == atual)
                    w.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                w.RenderBeginTag(HtmlTextWriterTag.Option);
                w.WriteEncodedText(item.Text);
                w.RenderEndTag();
            }
            w.RenderEndTag();
        }
    }

    /// <summary>Coluna de comandos: caixa de seleção da linha e/ou Editar (Atualizar/Cancelar).</summary>
    public class GridViewCommandColumn : GridViewColumn
    {
        public bool ShowSelectCheckbox { get; set; }
        public bool ShowEditButton { get; set; }
    }

    /// <summary>Linhas marcadas pelo usuário (guardadas pela chave da linha).</summary>
    public class GridViewSelection
    {
        private readonly ASPxGridView _grade;
        internal GridViewSelection(ASPxGridView grade) { _grade = grade; }

        public bool IsRowSelected(int visibleIndex)
        {
            return visibleIndex >= 0 && visibleIndex < _grade.VisibleRowCount &&
                   _grade.ChavesSelecionadas.Contains(_grade.ChaveLinha(visibleIndex));
        }

        public void UnselectAll()
        {
            _grade.ChavesSelecionadas = new List<string>();
        }
    }

    public delegate void ASPxGridViewColumnDisplayTextEventHandler(object sender, ASPxGridViewColumnDisplayTextEventArgs e);
    public delegate void ASPxGridViewTableDataCellEventHandler(object sender, ASPxGridViewTableDataCellEventArgs e);
    public delegate void ASPxGridViewCommandButtonEventHandler(object sender, ASPxGridViewCommandButtonEventArgs e);

    public class ASPxGridViewColumnDisplayTextEventArgs : EventArgs
    {
        internal ASPxGridViewColumnDisplayTextEventArgs(GridViewDataColumn coluna, object valor, string texto)
        {
            Column = coluna; Value = valor; DisplayText = texto;
        }
        public GridViewDataColumn Column { get; private set; }
        public object Value { get; private set; }
        /// <summary>Texto exibido (é escrito codificado em HTML).</summary>
        public string DisplayText { get; set; }
    }

    public class ASPxGridViewTableDataCellEventArgs : EventArgs
    {
        private readonly object _item;
        /// <summary>
        /// Unlike the DevExpress arguments, these carry no VisibleIndex or KeyValue. A handler can
        /// reach other fields of the row being drawn only through GetValue.
        /// </summary>
        internal ASPxGridViewTableDataCellEventArgs(GridViewDataColumn coluna, object item, object valor, TableCell celula)
        {
            DataColumn = coluna; _item = item; CellValue = valor; Cell = celula;
        }
        public GridViewDataColumn DataColumn { get; private set; }
        public object CellValue { get; private set; }
        public TableCell Cell { get; private set; }
        public object GetValue(string fieldName) { return DxUtil.Valor(_item, fieldName); }
    }

    public class ASPxGridViewCommandButtonEventArgs : EventArgs
    {
        /// <summary>
        /// The DevExpress arguments also carry ButtonType and VisibleIndex. Here a handler has only
        /// Column and Text to tell buttons apart: Text is empty for the row's select checkbox, and
        /// is Editar, Atualizar or Cancelar for the edit links.
        /// </summary>
        internal ASPxGridViewCommandButtonEventArgs(GridViewCommandColumn coluna, string texto)
        {
            Column = coluna; Text = texto; Visible = true; Enabled = true;
        }
        public GridViewCommandColumn Column { get; private set; }
        public string Text { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
    }

    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxGridView : WebControl, IPostBackDataHandler, IPostBackEventHandler
    {
        private static readonly object EventoRowUpdating = new object();
        private static readonly object EventoDisplayText = new object();
        private static readonly object EventoCellPrepared = new object();
        private static readonly object EventoCommandButton = new object();

        private readonly GridViewColumnCollection _columns = new GridViewColumnCollection();
        private GridViewSelection _selection;
        private object[] _itens;

        public ASPxGridView() : base(HtmlTextWriterTag.Div) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewColumnCollection Columns { get { return _columns; } }

        /// <summary>DataTable; lido no DataBind.</summary>
        [Browsable(false)]
        public object DataSource { get; set; }

        /// <summary>Campo (ou campos separados por ";") que identifica a linha.</summary>
        public string KeyFieldName
        {
            get { return (string)ViewState["KeyFieldName"] ?? ""; }
            set { ViewState["KeyFieldName"] = value; }
        }

        /// <summary>Linha focada (-1: nenhuma). Vem do clique do usuário na linha.</summary>
        public int FocusedRowIndex
        {
            get
            {
                object o = ViewState["FocusedRowIndex"];
                int i = o == null ? -1 : (int)o;
                return i >= 0 && i < VisibleRowCount ? i : -1;
            }
            set { ViewState["FocusedRowIndex"] = value; }
        }

        /// <summary>Guardado apenas: a grade desenha todas as linhas numa página só.</summary>
        public int PageIndex
        {
            get { object o = ViewState["PageIndex"]; return o == null ? 0 : (int)o; }
            set { ViewState["PageIndex"] = value; }
        }

        /// <summary>Linha em edição (-1: nenhuma).</summary>
        public int EditingRowVisibleIndex
        {
            get { object o = ViewState["EditingRowVisibleIndex"]; return o == null ? -1 : (int)o; }
        }

        public GridViewSelection Selection
        {
            get { return _selection ?? (_selection = new GridViewSelection(this)); }
        }

        public int VisibleRowCount { get { return Itens.Length; } }

        public event ASPxDataUpdatingEventHandler RowUpdating
        {
            add { Events.AddHandler(EventoRowUpdating, value); }
            remove { Events.RemoveHandler(EventoRowUpdating, value); }
        }

        public event ASPxGridViewColumnDisplayTextEventHandler CustomColumnDisplayText
        {
            add { Events.AddHandler(EventoDisplayText, value); }
            remove { Events.RemoveHandler(EventoDisplayText, value); }
        }

        public event ASPxGridViewTableDataCellEventHandler HtmlDataCellPrepared
        {
            add { Events.AddHandler(EventoCellPrepared, value); }
            remove { Events.RemoveHandler(EventoCellPrepared, value); }
        }

        public event ASPxGridViewCommandButtonEventHandler CommandButtonInitialize
        {
            add { Events.AddHandler(EventoCommandButton, value); }
            remove { Events.RemoveHandler(EventoCommandButton, value); }
        }

        /// <summary>As linhas ligadas por último (DataBind deste pedido ou, num postback, da sessão).</summary>
        internal object[] Itens
        {
            get
            {
                if (_itens == null)
                    _itens = DxUtil.Carregar(this) ?? new object[0];
                return _itens;
            }
        }

        internal List<string> ChavesSelecionadas
        {
            get
            {
                string[] s = (string[])ViewState["Selecao"];
                return s == null ? new List<string>() : new List<string>(s);
            }
            set { ViewState["Selecao"] = value.ToArray(); }
        }

        internal string ChaveLinha(int visibleIndex)
        {
            if (string.IsNullOrEmpty(KeyFieldName))
                return visibleIndex.ToString(CultureInfo.InvariantCulture);
            object v = GetRowValues(visibleIndex, KeyFieldName.Split(';'));
            object[] vs = v as object[];
            if (vs == null)
                return DxUtil.Chave(v);
            string[] partes = new string[vs.Length];
            for (int i = 0; i < vs.Length; i++)
                partes[i] = DxUtil.Chave(vs[i]);
            return string.Join("|", partes);
        }

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            // Only a DataTable yields rows, taken in its DefaultView order. A DataView, DataSet,
            // list or any other source leaves the grid empty, whereas the DevExpress grid binds
            // those as well.
            _itens = DxUtil.Extrair(DataSource);
            DxUtil.Guardar(this, _itens);
        }

        /// <summary>A DataRow da linha visível (null fora do intervalo ou se a fonte não for de DataRows).</summary>
        public DataRow GetDataRow(int visibleIndex)
        {
            if (visibleIndex < 0 || visibleIndex >= VisibleRowCount)
                return null;
            return Itens[visibleIndex] as DataRow;
        }

        /// <summary>Um campo: o valor; vários: object[] com os valores.</summary>
        public object GetRowValues(int visibleIndex, params string[] fieldNames)
        {
            object item = visibleIndex >= 0 && visibleIndex < VisibleRowCount ? Itens[visibleIndex] : null;
            if (fieldNames == null || fieldNames.Length == 0)
                return null;
            if (fieldNames.Length == 1)
                return DxUtil.Valor(item, fieldNames[0]);
            object[] valores = new object[fieldNames.Length];
            for (int i = 0; i < fieldNames.Length; i++)
                valores[i] = DxUtil.Valor(item, fieldNames[i]);
            return valores;
        }

        public void StartEdit(int visibleIndex)
        {
            ViewState["EditingRowVisibleIndex"] = visibleIndex;
        }

        public void CancelEdit()
        {
            ViewState["EditingRowVisibleIndex"] = -1;
        }

        /// <summary>Sem agrupamento no substituto: não faz nada.</summary>
        public void ExpandAll() { }

        private bool TemSelecao
        {
            get
            {
                foreach (GridViewColumn c in _columns)
                    if (c is GridViewCommandColumn && ((GridViewCommandColumn)c).ShowSelectCheckbox && c.Visible)
                        return true;
                return false;
            }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            int foco;
            if (int.TryParse(postCollection[UniqueID], NumberStyles.Integer, CultureInfo.InvariantCulture, out foco))
                ViewState["FocusedRowIndex"] = foco;
            if (TemSelecao)
            {
                string[] marcadas = postCollection.GetValues(UniqueID + "$S");
                ChavesSelecionadas = new List<string>(marcadas ?? new string[0]);
            }
            // Returning false means ASP.NET never calls RaisePostDataChangedEvent. A new focus or
            // selection therefore raises no event here, while DevExpress raises FocusedRowChanged
            // and SelectionChanged.
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            if (string.IsNullOrEmpty(eventArgument))
                return;
            if (eventArgument[0] == 'E')
            {
                int i;
                if (int.TryParse(eventArgument.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                {
                    StartEdit(i);
                    ViewState["FocusedRowIndex"] = i;
                }
            }
            else if (eventArgument == "C")
                CancelEdit();
            else if (eventArgument == "U")
                Atualizar();
        }

        private void Atualizar()
        {
            int i = EditingRowVisibleIndex;
            if (i < 0 || i >= VisibleRowCount)
            {
                CancelEdit();
                return;
            }
            object item = Itens[i];
            NameValueCollection form = Page != null ? Page.Request.Form : new NameValueCollection();
            ASPxDataUpdatingEventArgs e = new ASPxDataUpdatingEventArgs();
            if (!string.IsNullOrEmpty(KeyFieldName))
                foreach (string campo in KeyFieldName.Split(';'))
                    e.Keys[campo] = DxUtil.Valor(item, campo);
            for (int c = 0; c < _columns.Count; c++)
            {
                GridViewDataColumn col = _columns[c] as GridViewDataColumn;
                if (col == null || !Editavel(col))
                    continue;
                string texto = col.LeEditor(form, UniqueID + "$E" + c);
                e.NewValues[col.FieldName] = Converte(item, col.FieldName, texto);
            }
            ASPxDataUpdatingEventHandler h = (ASPxDataUpdatingEventHandler)Events[EventoRowUpdating];
            if (h != null)
                h(this, e);
            if (e.Cancel)
                return;
            // Unless a handler cancels, the stub writes NewValues straight into the bound DataRow,
            // storing a null as DBNull, and then leaves edit mode. The DevExpress grid instead
            // passes the update to its data source.
            DataRow linha = item as DataRow;
            if (linha != null)
                foreach (System.Collections.DictionaryEntry par in e.NewValues)
                    linha[(string)par.Key] = par.Value ?? DBNull.Value;
            CancelEdit();
        }

        /// <summary>O texto digitado convertido para o tipo da coluna da tabela, quando possível.</summary>
        private static object Converte(object item, string campo, string texto)
        {
            DataRow linha = item as DataRow;
            if (linha == null || texto == null || !linha.Table.Columns.Contains(campo))
                return texto;
            Type tipo = linha.Table.Columns[campo].DataType;
            if (texto.Length == 0)
                return tipo == typeof(string) ? (object)"" : DBNull.Value;
            try { return Convert.ChangeType(texto, tipo, CultureInfo.CurrentCulture); }
            catch (Exception) { return texto; }
        }

        private static bool Editavel(GridViewDataColumn col)
        {
            return col.Visible && !col.ReadOnly && !string.IsNullOrEmpty(col.FieldName);
        }

        private const string ScriptFoco = "function dxgvFoco(id,i,tr){document.getElementById(id+'_F').value=i;" +
            "var t=tr.parentNode.rows;for(var k=0;k<t.length;k++){if(t[k].getAttribute('data-vi')!=null)t[k].style.backgroundColor='';}" +
            "tr.style.backgroundColor='#FFE7A2';}";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
                Page.ClientScript.GetPostBackEventReference(this, "");
            DxUtil.ScriptParcial(this, "window.dxgvFoco=" + ScriptFoco + ";");
        }

        private List<GridViewColumn> ColunasVisiveis()
        {
            List<GridViewColumn> cols = new List<GridViewColumn>();
            foreach (GridViewColumn c in _columns)
                if (c.Visible)
                    cols.Add(c);
            return cols;
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            string cid = ClientID;
            int foco = FocusedRowIndex;
            int editando = EditingRowVisibleIndex;
            List<GridViewColumn> cols = ColunasVisiveis();

            // The grid is drawn as a plain HTML table with an inline focus script and a fixed
            // highlight colour. It produces none of the DevExpress client-side grid object,
            // theming, paging or column sorting.
            w.Write("<script type=\"text/javascript\">" + ScriptFoco + "</script>");
            w.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            w.AddAttribute(HtmlTextWriterAttribute.Id, cid + "_F");
            w.AddAttribute(HtmlTextWriterAttribute.Value, foco.ToString(CultureInfo.InvariantCulture));
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();

            w.AddAttribute(HtmlTextWriterAttribute.Border, "1");
            w.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "3");
            w.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            w.AddStyleAttribute(HtmlTextWriterStyle.BorderCollapse, "collapse");
            w.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            w.RenderBeginTag(HtmlTextWriterTag.Table);

            w.RenderBeginTag(HtmlTextWriterTag.Tr);
            foreach (GridViewColumn c in cols)
            {
                if (!c.Width.IsEmpty)
                    w.AddStyleAttribute(HtmlTextWriterStyle.Width, c.Width.ToString(CultureInfo.InvariantCulture));
                w.RenderBeginTag(HtmlTextWriterTag.Th);
                GridViewDataColumn dc = c as GridViewDataColumn;
                w.WriteEncodedText(c.Caption ?? (dc != null ? dc.FieldName : "") ?? "");
                w.RenderEndTag();
            }
            w.RenderEndTag();

            List<string> marcadas = ChavesSelecionadas;
            for (int i = 0; i < VisibleRowCount; i++)
            {
                object item = Itens[i];
                w.AddAttribute("data-vi", i.ToString(CultureInfo.InvariantCulture));
                // Every row takes the focus on a click, and the change waits for the next
                // postback. DevExpress shows a focused row only when
                // SettingsBehavior.AllowFocusedRow is set, a setting this stub does not have.
                w.AddAttribute(HtmlTextWriterAttribute.Onclick, "dxgvFoco('" + cid + "'," + i + ",this)");
                if (i == foco)
                    w.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, "#FFE7A2");
                w.RenderBeginTag(HtmlTextWriterTag.Tr);
                for (int c = 0; c < cols.Count; c++)
                {
                    GridViewCommandColumn cmd = cols[c] as GridViewCommandColumn;
                    if (cmd != null)
                        DesenhaComandos(w, cmd, i, i == editando, marcadas);
                    else
                        DesenhaCelula(w, (GridViewDataColumn)cols[c], _columns.IndexOf(cols[c]), item, i == editando);
                }
                w.RenderEndTag();
            }
            if (VisibleRowCount == 0)
            {
                w.RenderBeginTag(HtmlTextWriterTag.Tr);
                w.AddAttribute(HtmlTextWriterAttribute.Colspan, Math.Max(1, cols.Count).ToString(CultureInfo.InvariantCulture));
                w.RenderBeginTag(HtmlTextWriterTag.Td);
                // This text is fixed. In DevExpress the empty-grid message comes from
                // SettingsText.EmptyDataRow, which this stub does not offer.
                w.Write("Nenhum registro");
                w.RenderEndTag();
                w.RenderEndTag();
            }
            w.RenderEndTag();
        }

        private void DesenhaCelula(HtmlTextWriter w, GridViewDataColumn col, int indiceColuna, object item, bool editando)
        {
            object valor = DxUtil.Valor(item, col.FieldName);
            if (editando && indiceColuna >= 0 && Editavel(col))
            {
                w.RenderBeginTag(HtmlTextWriterTag.Td);
                col.DesenhaEditor(w, UniqueID + "$E" + indiceColuna, valor);
                w.RenderEndTag();
                return;
            }
            string html = col.TextoExibicao(valor);
            ASPxGridViewColumnDisplayTextEventHandler hTexto = (ASPxGridViewColumnDisplayTextEventHandler)Events[EventoDisplayText];
            if (hTexto != null)
            {
                string texto = DxUtil.Texto(valor, col.DisplayFormatString);
                ASPxGridViewColumnDisplayTextEventArgs a = new ASPxGridViewColumnDisplayTextEventArgs(col, valor, texto);
                hTexto(this, a);
                if (a.DisplayText != texto)
                    html = HttpUtility.HtmlEncode(a.DisplayText ?? "");
            }
            TableCell td = new TableCell();
            td.Text = html;
            ASPxGridViewTableDataCellEventHandler hCelula = (ASPxGridViewTableDataCellEventHandler)Events[EventoCellPrepared];
            if (hCelula != null)
                hCelula(this, new ASPxGridViewTableDataCellEventArgs(col, item, valor, td));
            td.RenderControl(w);
        }

        private void DesenhaComandos(HtmlTextWriter w, GridViewCommandColumn cmd, int i, bool editando, List<string> marcadas)
        {
            w.AddStyleAttribute(HtmlTextWriterStyle.WhiteSpace, "nowrap");
            w.RenderBeginTag(HtmlTextWriterTag.Td);
            if (cmd.ShowSelectCheckbox && Botao(cmd, "") != null)
            {
                string chave = ChaveLinha(i);
                w.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$S");
                w.AddAttribute(HtmlTextWriterAttribute.Value, chave);
                if (marcadas.Contains(chave))
                    w.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                w.RenderBeginTag(HtmlTextWriterTag.Input);
                w.RenderEndTag();
            }
            if (cmd.ShowEditButton)
            {
                if (editando)
                {
                    Link(w, Botao(cmd, "Atualizar"), "U");
                    w.Write(" ");
                    Link(w, Botao(cmd, "Cancelar"), "C");
                }
                else
                    Link(w, Botao(cmd, "Editar"), "E" + i.ToString(CultureInfo.InvariantCulture));
            }
            w.RenderEndTag();
        }

        /// <summary>Dispara CommandButtonInitialize; null quando o botão fica invisível.</summary>
        private ASPxGridViewCommandButtonEventArgs Botao(GridViewCommandColumn cmd, string texto)
        {
            ASPxGridViewCommandButtonEventArgs a = new ASPxGridViewCommandButtonEventArgs(cmd, texto);
            ASPxGridViewCommandButtonEventHandler h = (ASPxGridViewCommandButtonEventHandler)Events[EventoCommandButton];
            if (h != null)
                h(this, a);
            return a.Visible ? a : null;
        }

        private void Link(HtmlTextWriter w, ASPxGridViewCommandButtonEventArgs a, string argumento)
        {
            if (a == null)
                return;
            if (a.Enabled && IsEnabled)
                w.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + DxUtil.PostBack(this, argumento));
            w.RenderBeginTag(HtmlTextWriterTag.A);
            w.WriteEncodedText(a.Text ?? "");
            w.RenderEndTag();
        }
    }
}
