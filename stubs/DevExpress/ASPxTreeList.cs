// Substituto (stand-in) da árvore DevExpress ASPxTreeList (layout antigo, DevExpress.Web.ASPxTreeList):
// monta os nós a partir das linhas ligadas (KeyFieldName / ParentFieldName), desenha-os como listas
// aninhadas com uma caixa de seleção por nó e guarda os nós marcados pelo usuário (pela chave).
// As linhas ligadas por último ficam na sessão, como na grade.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Internal;

namespace DevExpress.Web.ASPxTreeList
{
    [ParseChildren(true)]
    public class TreeListColumn
    {
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
    }

    /// <summary>Coluna ligada a um campo; o texto do nó junta as colunas com " - ".</summary>
    public class TreeListDataColumn : TreeListColumn
    {
        public string FieldName { get; set; }
        public string DisplayFormatString { get; set; }
    }

    public class TreeListTextColumn : TreeListDataColumn
    {
    }

    public class TreeListColumnCollection : Collection<TreeListColumn>
    {
    }

    public class TreeListNodeCollection : List<TreeListNode>
    {
    }

    public class TreeListNode
    {
        private readonly ASPxTreeList _arvore;
        private readonly TreeListNodeCollection _filhos = new TreeListNodeCollection();

        internal TreeListNode(ASPxTreeList arvore, object item, string chave)
        {
            _arvore = arvore; DataItem = item; Key = chave;
        }

        public string Key { get; private set; }
        /// <summary>A linha (DataRow) do nó.</summary>
        public object DataItem { get; private set; }
        /// <summary>O nó pai (null nos nós de primeiro nível).</summary>
        public TreeListNode ParentNode { get; internal set; }
        public TreeListNodeCollection ChildNodes { get { return _filhos; } }

        /// <summary>Valor de um campo da linha do nó.</summary>
        public object this[string fieldName] { get { return DxUtil.Valor(DataItem, fieldName); } }

        public bool Selected
        {
            get { return _arvore.ChavesSelecionadas.Contains(Key); }
            set
            {
                List<string> s = _arvore.ChavesSelecionadas;
                s.Remove(Key);
                if (value) s.Add(Key);
                _arvore.ChavesSelecionadas = s;
            }
        }
    }

    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxTreeList : WebControl, IPostBackDataHandler
    {
        private readonly TreeListColumnCollection _columns = new TreeListColumnCollection();
        private object[] _itens;
        private TreeListNodeCollection _nos;
        private List<TreeListNode> _todos;

        public ASPxTreeList() : base(HtmlTextWriterTag.Div) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TreeListColumnCollection Columns { get { return _columns; } }

        [Browsable(false)]
        public object DataSource { get; set; }

        public string KeyFieldName
        {
            get { return (string)ViewState["KeyFieldName"] ?? ""; }
            set { ViewState["KeyFieldName"] = value; _nos = null; }
        }

        public string ParentFieldName
        {
            get { return (string)ViewState["ParentFieldName"] ?? ""; }
            set { ViewState["ParentFieldName"] = value; _nos = null; }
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

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            _itens = DxUtil.Extrair(DataSource);
            DxUtil.Guardar(this, _itens);
            _nos = null;
        }

        /// <summary>Os nós de primeiro nível.</summary>
        public TreeListNodeCollection Nodes
        {
            get { MontaNos(); return _nos; }
        }

        private void MontaNos()
        {
            if (_nos != null)
                return;
            if (_itens == null)
                _itens = DxUtil.Carregar(this) ?? new object[0];
            _nos = new TreeListNodeCollection();
            _todos = new List<TreeListNode>();
            Dictionary<string, TreeListNode> porChave = new Dictionary<string, TreeListNode>();
            for (int i = 0; i < _itens.Length; i++)
            {
                string chave = string.IsNullOrEmpty(KeyFieldName) ? i.ToString() : DxUtil.Chave(DxUtil.Valor(_itens[i], KeyFieldName));
                TreeListNode no = new TreeListNode(this, _itens[i], chave);
                _todos.Add(no);
                if (!porChave.ContainsKey(chave))
                    porChave[chave] = no;
            }
            foreach (TreeListNode no in _todos)
            {
                string pai = string.IsNullOrEmpty(ParentFieldName) ? "" : DxUtil.Chave(DxUtil.Valor(no.DataItem, ParentFieldName));
                TreeListNode p;
                if (pai.Length > 0 && porChave.TryGetValue(pai, out p) && !Ascendente(no, p))
                {
                    no.ParentNode = p;
                    p.ChildNodes.Add(no);
                }
                else
                    _nos.Add(no);
            }
        }

        /// <summary>true quando "no" já é ascendente de "p" (evita ciclo).</summary>
        private static bool Ascendente(TreeListNode no, TreeListNode p)
        {
            for (TreeListNode x = p; x != null; x = x.ParentNode)
                if (x == no)
                    return true;
            return false;
        }

        private IEnumerable<TreeListNode> EmOrdem(TreeListNodeCollection nos)
        {
            foreach (TreeListNode no in nos)
            {
                yield return no;
                foreach (TreeListNode f in EmOrdem(no.ChildNodes))
                    yield return f;
            }
        }

        /// <summary>Os nós marcados, na ordem da árvore.</summary>
        public List<TreeListNode> GetSelectedNodes()
        {
            List<string> marcadas = ChavesSelecionadas;
            List<TreeListNode> r = new List<TreeListNode>();
            foreach (TreeListNode no in EmOrdem(Nodes))
                if (marcadas.Contains(no.Key))
                    r.Add(no);
            return r;
        }

        public int SelectionCount { get { return GetSelectedNodes().Count; } }

        public void UnselectAll()
        {
            ChavesSelecionadas = new List<string>();
        }

        /// <summary>O substituto mostra sempre todos os nós abertos.</summary>
        public void ExpandAll() { }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string[] marcadas = postCollection.GetValues(UniqueID + "$S");
            ChavesSelecionadas = new List<string>(marcadas ?? new string[0]);
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        /// <summary>
        /// This stub draws the nodes as nested lists with a checkbox in front of every node, unlike
        /// DevExpress, whose tree list draws a table of columns and shows selection checkboxes only
        /// when selection is turned on in its settings.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter w)
        {
            w.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            w.AddAttribute(HtmlTextWriterAttribute.Value, "1");
            w.RenderBeginTag(HtmlTextWriterTag.Input);
            w.RenderEndTag();
            DesenhaNos(w, Nodes, ChavesSelecionadas);
        }

        private void DesenhaNos(HtmlTextWriter w, TreeListNodeCollection nos, List<string> marcadas)
        {
            if (nos.Count == 0)
                return;
            w.AddStyleAttribute(HtmlTextWriterStyle.ListStyleType, "none");
            w.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (TreeListNode no in nos)
            {
                w.RenderBeginTag(HtmlTextWriterTag.Li);
                w.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$S");
                w.AddAttribute(HtmlTextWriterAttribute.Value, no.Key);
                if (marcadas.Contains(no.Key))
                    w.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                if (!IsEnabled)
                    w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                w.RenderBeginTag(HtmlTextWriterTag.Input);
                w.RenderEndTag();
                w.WriteEncodedText(" " + TextoNo(no));
                DesenhaNos(w, no.ChildNodes, marcadas);
                w.RenderEndTag();
            }
            w.RenderEndTag();
        }

        /// <summary>
        /// The visible data columns are joined into one line of text per node, falling back to the
        /// key when there are none, unlike DevExpress, which gives each column its own cell.
        /// </summary>
        private string TextoNo(TreeListNode no)
        {
            List<string> partes = new List<string>();
            foreach (TreeListColumn c in _columns)
            {
                TreeListDataColumn dc = c as TreeListDataColumn;
                if (dc != null && dc.Visible)
                    partes.Add(DxUtil.Texto(no[dc.FieldName], dc.DisplayFormatString));
            }
            return partes.Count > 0 ? string.Join(" - ", partes) : no.Key;
        }
    }
}
