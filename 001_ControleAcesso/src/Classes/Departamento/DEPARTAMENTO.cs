/*
 * Reads departments together with their company's short name, filtering by each argument that is
 * not null, and turns the result into drop-down items.
 */
using System;
using System.Linq;
using System.Configuration;

using Utils.Classes;

namespace ControleAcesso.Classes.Departamento
{
    public class DEPARTAMENTO
    {
        /// <summary>
        /// Each non-null argument fills a fixed slot, 0 to 3, in the FieldName and FieldValue of
        /// CamposPesq; a null argument leaves its slot unset. descricao gets a trailing % unless it
        /// already contains one anywhere, so "Fin" becomes "Fin%" and "%fin%" is used as given. An
        /// empty string becomes "%".
        /// </summary>
        public DsDEPARTAMENTO.DEPARTAMENTODataTable GetDepartamento(decimal? idDepartamento, decimal? idEmpresa, String descricao, decimal? situacao)
        {
            try
            {
                using(DsDEPARTAMENTO.DEPARTAMENTODataTable dtDepartamento = new DsDEPARTAMENTO.DEPARTAMENTODataTable())
                {
                    READ.CamposPesq cpDepartamento = new READ.CamposPesq();
                    if(idDepartamento != null)
                    {
                        cpDepartamento.FieldName[0] = "D.IDDEPARTAMENTO";
                        cpDepartamento.FieldValue[0] = idDepartamento.ToString();
                    }
                    if(idEmpresa != null)
                    {
                        cpDepartamento.FieldName[1] = "D.IDEMPRESA";
                        cpDepartamento.FieldValue[1] = idEmpresa.ToString();
                    }
                    if(descricao != null)
                    {
                        cpDepartamento.FieldName[2] = "D.DESCRICAO";
                        cpDepartamento.FieldValue[2] = (descricao.Contains('%') ? descricao : descricao + "%");
                    }
                    if(situacao != null)
                    {
                        cpDepartamento.FieldName[3] = "D.SITUACAO";
                        cpDepartamento.FieldValue[3] = situacao.ToString();
                    }

                    // The join to EMPRESA is written in the WHERE text, so a department whose
                    // IDEMPRESA has no matching company is not returned. Rows are ordered by
                    // description.
                    READ.Pesquisar(dtDepartamento, "DEPARTAMENTO D, EMPRESA E", cpDepartamento,
                        "D.IDDEPARTAMENTO, D.IDEMPRESA, D.DESCRICAO, D.SITUACAO, E.APELIDO AS EMPRESA", "D.DESCRICAO", "D.IDEMPRESA = E.IDEMPRESA",
                        ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                    return dtDepartamento;
                }
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public System.Web.UI.WebControls.ListItem[] GetListaDepartamento(decimal? idDepartamento, decimal? idEmpresa, String descricao, decimal? situacao)
        {
            // Runs the same search and passes the table to Utilitarios.MontaListaDropDown with
            // IDDEPARTAMENTO and DESCRICAO as the column names.
            return Utilitarios.MontaListaDropDown(GetDepartamento(idDepartamento, idEmpresa, descricao, situacao), "IDDEPARTAMENTO", "DESCRICAO");
        }
    }
}
