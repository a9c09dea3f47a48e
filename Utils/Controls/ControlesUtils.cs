using System.Web.UI;
using System.Web.UI.WebControls;

namespace Utils.Controls
{
    /// <summary>
    /// Controle ligado a uma coluna: o framework (Utilitarios.Prepara*, ValidaPreenchimento e
    /// Gravar) lê e escreve o valor da coluna CampoBanco; Required marca o preenchimento obrigatório
    /// e NomeCampo é o nome mostrado na mensagem.
    /// </summary>
    public interface IControleUtils
    {
        string CampoBanco { get; set; }
        string NomeCampo { get; set; }
        bool Required { get; set; }
        string Valor { get; set; }
        bool Enabled { get; set; }
    }

    public class TextBoxUtils : TextBox, IControleUtils
    {
        public string CampoBanco { get; set; }
        public string NomeCampo { get; set; }
        public bool Required { get; set; }
        public string Valor { get { return Text; } set { Text = value; } }
    }

    internal static class Listas
    {
        /// <summary>Seleciona o item da lista com o valor dado (nenhum, se não houver).</summary>
        public static void Selecionar(ListControl lista, string valor)
        {
            lista.ClearSelection();
            ListItem item = lista.Items.FindByValue(valor ?? "");
            if (item != null)
                item.Selected = true;
        }
    }

    /// <summary>
    /// A lista de todas as páginas (as asp:DropDownList, pelo tagMapping do Web.config, e as
    /// DropDownListUtils): o Mono desenha a lista desabilitada só com a classe aspNetDisabled, e o
    /// navegador a deixaria mudar; aqui ela sai com disabled="disabled", como no .NET.
    /// </summary>
    public class ListaSuspensa : DropDownList
    {
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (!IsEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            base.AddAttributesToRender(writer);
        }
    }

    public class DropDownListUtils : ListaSuspensa, IControleUtils
    {
        public string CampoBanco { get; set; }
        public string NomeCampo { get; set; }
        public bool Required { get; set; }
        public string Valor { get { return SelectedValue; } set { Listas.Selecionar(this, value); } }
    }

    public class RadioButtonListUtils : RadioButtonList, IControleUtils
    {
        public string CampoBanco { get; set; }
        public string NomeCampo { get; set; }
        public bool Required { get; set; }
        public string Valor { get { return SelectedValue; } set { Listas.Selecionar(this, value); } }
    }

    /// <summary>Botão de imagem (o tipo que a página inicial declara para os módulos).</summary>
    public class HoverImageButton : ImageButton
    {
    }
}
