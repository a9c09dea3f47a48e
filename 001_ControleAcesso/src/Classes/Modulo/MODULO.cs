using System;
using System.Configuration;
using Utils.Classes;
using System.Web.UI.WebControls;

namespace ControleAcesso.Classes.Modulo
{
    public class MODULO
    {
        /// <summary>
        /// Slot positions 0 to 3 in camposPesq are fixed per column; with all arguments null every
        /// module is returned.
        /// </summary>
        public DsMODULO.MODULODataTable GetModulo(string descricao, string sigla, decimal? idmodulo, decimal? situacao)
        {
            try
            {
                using (DsMODULO.MODULODataTable dtMODULO = new DsMODULO.MODULODataTable())
                {
                    READ.CamposPesq camposPesq = new READ.CamposPesq();

                    // Description and code get a trailing % unless the caller already included
                    // one, so "ADM" matches every value starting with ADM, while "%ADM%" is passed
                    // unchanged for a contains-style match.
                    if (descricao != null) { camposPesq.FieldName[0] = "DESCRICAO";     camposPesq.FieldValue[0] = descricao.Contains("%") ? descricao : descricao + "%" ; }
                    if (sigla     != null) { camposPesq.FieldName[1] = "SIGLA";         camposPesq.FieldValue[1] = sigla.Contains("%")     ? sigla     : sigla + "%"     ; }
                    // Id and status are sent as exact values without wildcards; a null argument
                    // leaves its slot unset, so that column is not filtered.
                    if (idmodulo  != null) { camposPesq.FieldName[2] = "IDMODULO";      camposPesq.FieldValue[2] = Convert.ToString(idmodulo); }
                    if (situacao  != null) { camposPesq.FieldName[3] = "SITUACAO";      camposPesq.FieldValue[3] = Convert.ToString(situacao); }
                    
                    // SITUACAODESC maps status 0 to 'Inativo' and any other value, including 1 or
                    // 2, to 'Ativo'; rows come back ordered by description.
                    READ.Pesquisar(dtMODULO,
                                  "MODULO",
                                  camposPesq,
                                  "IDMODULO,DESCRICAO,SIGLA,SITUACAO,CASE WHEN SITUACAO = 0 THEN 'Inativo' ELSE 'Ativo' END AS SITUACAODESC",
                                  "DESCRICAO",
                                  null,
                                  ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                    // The table is returned from inside a using block, so it is disposed on exit;
                    // callers rely on reading its rows afterwards.
                    return dtMODULO;
                }
            }
            catch (Exception erro) { throw new Exception(erro.Message); }
        }

        /// <summary>
        /// Retorna os valores da tabela MODULO montados em ListItem, para listas do tipo dropdown.
        /// </summary>
        /// <param name="descricao">%Descrição_do_Modulo%</param>
        /// <param name="sigla">%Sigla_do_Modulo%</param>
        /// <param name="idmodulo">Id do Modulo</param>
        /// <param name="situacao">Situação do Modulo</param>
        /// <returns>Listas do tipo dropdown.</returns>
        public ListItem[] GetListaModulo(string descricao, string sigla, decimal? idmodulo, decimal? situacao)
        {
            return Utilitarios.MontaListaDropDown(this.GetModulo(descricao, sigla, idmodulo, situacao), "IDMODULO", "DESCRICAO");
        }

        /// <summary>
        /// Retorna os valores da tabela MODULO montados em ListItem, para listas do tipo dropdown.
        /// </summary>
        /// <param name="descricao">%Descrição_do_Modulo%</param>
        /// <param name="sigla">%Sigla_do_Modulo%</param>
        /// <param name="idmodulo">Id do Modulo</param>
        /// <param name="situacao">Situação do Modulo</param>
        /// <returns>Listas do tipo dropdown.</returns>
        public ListItem[] GetListaModuloSigla(string descricao, string sigla, decimal? idmodulo, decimal? situacao)
        {
            // Same query as GetListaModulo, but the item value is the code instead of the id.
            return Utilitarios.MontaListaDropDown(this.GetModulo(descricao, sigla, idmodulo, situacao), "SIGLA", "DESCRICAO");
        }
    }
}
