// Substituto (stand-in) dos argumentos de edição DevExpress.Web.Data (layout antigo): o evento
// RowUpdating da grade recebe as chaves e os valores novos da linha editada.
using System.Collections.Specialized;
using System.ComponentModel;

namespace DevExpress.Web.Data
{
    public delegate void ASPxDataUpdatingEventHandler(object sender, ASPxDataUpdatingEventArgs e);

    public class ASPxDataUpdatingEventArgs : CancelEventArgs
    {
        private readonly OrderedDictionary _keys = new OrderedDictionary();
        private readonly OrderedDictionary _newValues = new OrderedDictionary();

        public OrderedDictionary Keys { get { return _keys; } }
        public OrderedDictionary NewValues { get { return _newValues; } }
    }
}
