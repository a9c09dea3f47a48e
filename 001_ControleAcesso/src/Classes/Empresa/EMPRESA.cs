/*
 * Searches companies by optional legal name, CNPJ, status or id, and returns the result as a
 * table, as a lookup by a single id, or as drop-down items built from the same search.
 */
using System;
using System.Linq;
using System.Configuration;
using ControleAcesso.Classes;
using Utils.Classes;

namespace ControleAcesso.Classes.Empresa
{
    public class EMPRESA
    {
        /// <summary>
        /// Each non-null argument fills a slot, 0 to 3, in CamposPesq, and with every argument null
        /// no slot is set. descricao filters the legal name RSOCIAL, not APELIDO. Like cnpj, it
        /// gets a trailing % unless it already contains one: "12.3" becomes "12.3%".
        /// </summary>
        public DsEMPRESA.EMPRESADataTable GetEmpresa(String descricao, String cnpj, decimal? situacao,
                                                     decimal? idEmpresa)
        {
            try
            {
                using(DsEMPRESA.EMPRESADataTable dtEmpresa = new DsEMPRESA.EMPRESADataTable())
                {
                    READ.CamposPesq cpEmpresa = new READ.CamposPesq();
                    {
                        if(descricao != null)
                        {
                            cpEmpresa.FieldName[0] = "E.RSOCIAL";
                            cpEmpresa.FieldValue[0] = (descricao.Contains('%') ? descricao : descricao + "%");
                        }

                        if(cnpj != null)
                        {
                            cpEmpresa.FieldName[1] = "E.CNPJ";
                            cpEmpresa.FieldValue[1] = (cnpj.Contains('%') ? cnpj : cnpj + "%");
                        }

                        if (situacao != null)
                        {
                            cpEmpresa.FieldName[2] = "E.SITUACAO";
                            cpEmpresa.FieldValue[2] = Convert.ToString(situacao);
                        }
                        
                        if(idEmpresa != null)
                        {
                            cpEmpresa.FieldName[3] = "E.IDEMPRESA";
                            cpEmpresa.FieldValue[3] = idEmpresa.ToString();
                        }
                    }

                    // Sorted by legal name, then by short name. The null argument is the extra
                    // WHERE text, since only the one table is read.
                    READ.Pesquisar(dtEmpresa, "EMPRESA E", cpEmpresa,
                        "E.IDEMPRESA, E.CNPJ, E.RSOCIAL, E.APELIDO, E.SITUACAO, E.ENDERECO, E.IDMUNICIPIO, E.FONE1, E.FONE2, E.CEP",
                        "E.RSOCIAL, E.APELIDO", null, ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                    return dtEmpresa;
                }
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Lookup by id through GetEmpresa with all other filters null. The result is still a table
        /// rather than a single row.
        /// </summary>
        public DsEMPRESA.EMPRESADataTable GetEmpresaByIDEmpresa(decimal idEmpresa)
        {
            try
            {
                return GetEmpresa(null, null, null, idEmpresa);
            }
            catch(Exception ex)
            {
                // Wrapping again keeps only the message text of what is already a plain Exception
                // from GetEmpresa.
                throw new Exception(ex.Message);
            }
        }

        public System.Web.UI.WebControls.ListItem[] GetListaEmpresaTodas(String descricao, String cnpj, decimal? situacao, decimal? idEmpresa = null)
        {
            try
            {
                // The items use IDEMPRESA and APELIDO, so the list shows short names even though
                // the search matched descricao against RSOCIAL.
                return Utilitarios.MontaListaDropDown(GetEmpresa(descricao, cnpj, situacao, idEmpresa), "IDEMPRESA", "APELIDO");
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
