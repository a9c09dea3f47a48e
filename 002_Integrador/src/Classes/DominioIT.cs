using System;
using System.Web.UI.WebControls;

namespace Integrador.Classes
{
    /// <summary>
    /// Classe que Gerencia os Dominios do Integrador
    /// </summary>
    public static class DominioIT
    {
        /// <summary>
        /// Enum que recebe o Dominio 
        /// </summary>
        public enum Dominios
        {
            DomTipoLayoutSolicitacao = 0,
            DomTipoLayoutSolicitacao_Liberado = 1,
        }
        //Dominio Tipo de Layout da Solicitação (o valor é o IDLAYOUT)
        public enum DomTipoLayoutSolicitacao
        {
            Exportacao_Collector_Transnet = 2,
            Quantidade_Passageiros_Viagem = 8
        };
        //Dominio Tipo de Layout da Solicitação liberados para envio
        public enum DomTipoLayoutSolicitacao_Liberado
        {
            Exportacao_Collector_Transnet = 2,
            Quantidade_Passageiros_Viagem = 8
        };
        /// <summary>
        /// Retorna o dominio 
        /// </summary>
        /// <param name="dominio">Dominio que Deseja</param>
        /// <returns>Retorna ListItem[] com o dominio de tipo desejado</returns>
        public static ListItem[] GetDominio(DominioIT.Dominios dominio)
        {
            //Busca o Conteudo de Dominios
            Type EnumDominio = BuscaConteudoDominio(dominio);

            //Pega Todos os Valores do Enumerador
            Array values = Enum.GetValues(EnumDominio);

            //Contrói o Objeto que Será Retornado com os Valores
            ListItem[] RetorArray = new ListItem[values.Length];

            //Percorre o Enumerador Para Carregar o Array de Retorno
            for (int i = 0; i < values.Length; i++)
            {
                ListItem ItemTemp = new ListItem();
                ItemTemp.Value = ((int)values.GetValue(i)).ToString();
                //Carrega o Texto Subistituindo o "_" por " " Para Caso de Nomes compostos 
                ItemTemp.Text = Enum.GetName(EnumDominio, values.GetValue(i)).Replace('_', ' ');
                RetorArray.SetValue(ItemTemp, i);
            }
            //Retorna o Array
            return RetorArray;
        }
        /// <summary>
        /// Busca o Conteudo de dominio
        /// </summary>       
        public static Type BuscaConteudoDominio(DominioIT.Dominios dominio)
        {
            Type tipoEnum = typeof(DominioIT.DomTipoLayoutSolicitacao);
            switch ((int)dominio)
            {
                case (int)DominioIT.Dominios.DomTipoLayoutSolicitacao:
                    tipoEnum = typeof(DominioIT.DomTipoLayoutSolicitacao);
                    break;
                case (int)DominioIT.Dominios.DomTipoLayoutSolicitacao_Liberado:
                    tipoEnum = typeof(DominioIT.DomTipoLayoutSolicitacao_Liberado);
                    break;
            }
            return tipoEnum;
        }
    }
}
