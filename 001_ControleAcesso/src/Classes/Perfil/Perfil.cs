/*
 * Reads and saves access profiles, their links to companies and their access-item permissions
 * through the shared READ.Pesquisar query helper and the Utilitarios.Gravar writer, using the
 * "ConnectionString" configuration entry. Each query method fills a typed DsPERFIL table from
 * filter fields, a FROM clause, a column list, an order column and an optional extra WHERE text.
 * SalvarPerfil is the write path: it opens one connection and sets audit parameters on it. It then
 * saves the profile row and passes the returned id to SalvarPerfilEmpresa, so the company links
 * are written in the same transaction. The query methods rethrow any failure as a new Exception
 * that carries only the original message.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Configuration;
using System.Web;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Utils.Classes;

namespace ControleAcesso.Classes.Perfil
{
    /// <summary>
    /// The class keeps no fields, so each call depends only on its arguments and the configured
    /// connection string.
    /// </summary>
    public class PERFIL
    {
        /// <summary>
        /// Returns active modules and active profiles as one list sorted by description, restricted
        /// to the P.IDPERFIL value passed in.
        /// </summary>
        public DsPERFIL.PERFILACESSODataTable GetTodosPerfisAtivos(string idUsuario)
        {
            try
            {
                using (DsPERFIL.PERFILACESSODataTable Retorno = new DsPERFIL.PERFILACESSODataTable())
                {
                    //Pesq para filtro inicial
                    Utils.Classes.READ.CamposPesq2 EntChave = new Utils.Classes.READ.CamposPesq2(1);
                    EntChave.ListaCampos[0].NomeCampo = "P.IDPERFIL";
                    EntChave.ListaCampos[0].NomeParametro = "IDPERFIL";
                    EntChave.ListaCampos[0].TipoCampo = READ.DomTipoCampo.StringInt;
                    EntChave.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.Igual;
                    // The argument is compared with P.IDPERFIL of the combined list, so a positive
                    // value matches a profile row and a negated module id matches a module row.
                    EntChave.ListaCampos[0].ValorPesquisa = idUsuario;

                    StringBuilder Campos = new StringBuilder();
                    StringBuilder Tabelas = new StringBuilder();
                    Campos.Append("P.IDPERFIL, P.DESCRICAO, P.SITUACAO, P.IDMODULO");
                    // Module ids are negated so that they cannot collide with profile ids. For
                    // example, module 3 becomes row IDPERFIL -3 with a null IDMODULO, and profile
                    // 7 of that module keeps IDPERFIL 7 with IDMODULO -3, which equals its module
                    // row's IDPERFIL.
                    Tabelas.Append(
                    @"(SELECT (-1)*IDMODULO AS IDPERFIL, UPPER(DESCRICAO) AS DESCRICAO, 
                    SITUACAO, NULL AS IDMODULO
                    FROM MODULO
                    WHERE SITUACAO = 1
                    UNION ALL
                    SELECT IDPERFIL, DESCRICAO, SITUACAO, (-1)*IDMODULO
                    FROM PERFIL
                    WHERE SITUACAO = 1) P");

                    // No extra WHERE text is passed because the derived table already keeps only
                    // rows with SITUACAO = 1.
                    Utils.Classes.READ.Pesquisar(Retorno, Tabelas.ToString(), EntChave, Campos.ToString(), "P.DESCRICAO", null, ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                    return Retorno;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Searches profiles by code, description, module and status, joined to MODULO for the
        /// module description, and limited to the current company's profiles when a company id is
        /// given.
        /// </summary>
        public DsPERFIL.PERFILDataTable GetPerfil(string idEmpresaAtual, string codigo, string descricao, string idModulo, string situacao)
        {
            try
            {
                using (DsPERFIL.PERFILDataTable Retorno = new DsPERFIL.PERFILDataTable())
                {
                    //Pesq para filtro inicial
                    Utils.Classes.READ.CamposPesq2 EntChave = new Utils.Classes.READ.CamposPesq2(4);
                    EntChave.ListaCampos[0].NomeCampo = "P.IDPERFIL";
                    EntChave.ListaCampos[0].NomeParametro = "IDPERFIL";
                    EntChave.ListaCampos[0].TipoCampo = READ.DomTipoCampo.StringInt;
                    EntChave.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.Igual;
                    EntChave.ListaCampos[0].ValorPesquisa = codigo;

                    EntChave.ListaCampos[1].NomeCampo = "P.DESCRICAO";
                    EntChave.ListaCampos[1].NomeParametro = "DESCRICAO";
                    EntChave.ListaCampos[1].TipoCampo = READ.DomTipoCampo.String;
                    EntChave.ListaCampos[1].TipoPesquisa = READ.DomTipoPesq.Qualquer;
                    EntChave.ListaCampos[1].ValorPesquisa = descricao;

                    EntChave.ListaCampos[2].NomeCampo = "P.IDMODULO";
                    EntChave.ListaCampos[2].NomeParametro = "IDMODULO";
                    EntChave.ListaCampos[2].TipoCampo = READ.DomTipoCampo.StringInt;
                    EntChave.ListaCampos[2].TipoPesquisa = READ.DomTipoPesq.Igual;
                    EntChave.ListaCampos[2].ValorPesquisa = idModulo;

                    EntChave.ListaCampos[3].NomeCampo = "P.SITUACAO";
                    EntChave.ListaCampos[3].NomeParametro = "SITUACAO";
                    EntChave.ListaCampos[3].TipoCampo = READ.DomTipoCampo.StringInt;
                    EntChave.ListaCampos[3].TipoPesquisa = READ.DomTipoPesq.Igual;
                    EntChave.ListaCampos[3].ValorPesquisa = situacao;

                    //Especifica tabelas usadas na pesquisa.
                    //Verifica se existe empresa logada para filtrar perfis por empresa
                    StringBuilder filtroPesquisa = new StringBuilder();
                    // With a null or empty company id, no company filter is added and only the
                    // PERFIL-MODULO join condition is used.
                    if (idEmpresaAtual != null && idEmpresaAtual!= string.Empty)
                    {
                        // Parsing to long before concatenation means non-numeric text fails here
                        // with a FormatException, which the catch rethrows. Only the parsed number
                        // reaches the SQL text.
                        long idEmpresa = long.Parse(idEmpresaAtual.Trim());
                        // A profile passes if it is linked to this company or has no company links
                        // at all. For example, profile 7 linked only to company 2 appears for "2"
                        // but not for "5", and an unlinked profile 8 appears for both.
                        filtroPesquisa.Append(@"P.IDMODULO = M.IDMODULO 
                                AND (P.IDPERFIL IN (SELECT PE.IDPERFIL 
                                                  FROM PERFILEMPRESA PE 
                                                  WHERE PE.IDPERFIL = P.IDPERFIL AND PE.IDEMPRESA = " + idEmpresa.ToString() + @")
                                    OR NOT EXISTS (SELECT PE.IDPERFIL 
                                                  FROM PERFILEMPRESA PE 
                                                  WHERE PE.IDPERFIL = P.IDPERFIL))");
                    }
                    else
                    {
                        filtroPesquisa.Append("P.IDMODULO = M.IDMODULO");
                    }
                    
                    // SITUACAODESC maps status 0 to 'Inativo' and any other value to 'Ativo'.
                    // Results are ordered by profile description.
                    Utils.Classes.READ.Pesquisar(Retorno, "PERFIL P, MODULO M", EntChave,
                    "P.IDPERFIL, P.DESCRICAO, P.SITUACAO, P.IDMODULO, CASE WHEN P.SITUACAO = 0 THEN 'Inativo' ELSE 'Ativo' END AS SITUACAODESC, M.DESCRICAO AS DESCRICAOMODULO",
                    "P.DESCRICAO", filtroPesquisa.ToString(), ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                    return Retorno;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Runs the same search as GetPerfil and hands the result to MontaListaDropDown with
        /// IDPERFIL and DESCRICAO as the column names.
        /// </summary>
        public ListItem[] GetListaPerfil(string idEmpresaAtual, string codigo, string descricao, string idModulo, string situacao)
        {
            DsPERFIL.PERFILDataTable Tabela;
            Tabela = GetPerfil(idEmpresaAtual, codigo, descricao, idModulo, situacao);
            return (Utils.Classes.Utilitarios.MontaListaDropDown(Tabela, "IDPERFIL", "DESCRICAO"));
        }

        /// <summary>
        /// Returns true on success. On any failure it attempts a rollback and throws, so callers
        /// never receive false from this method.
        /// </summary>
        public bool SalvarPerfil(DataRow dr, string idEmpresaLogada, string idUsuarioLogado, string SiglaModulo, string UserHostName, string Url, Control Pagina, DsPERFIL.PERFILEMPRESADataTable PerfilEmpresa, AcoesPagina Acao)
        {
            using (OleDbConnection Conexao = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                OleDbTransaction tran = null;

                try
                {
                    Conexao.Open();

                    //Parâmetros para Auditoria
                    int CodigoModulo = 5;//Controle de Acesso
                    ControleAcesso.Classes.Auditoria.AUDITORIA clAuditoria = new ControleAcesso.Classes.Auditoria.AUDITORIA();
                    // Audit parameters are set on the open connection before the transaction
                    // begins.
                    clAuditoria.SetarParametrosAuditoria(idEmpresaLogada, idUsuarioLogado, SiglaModulo, UserHostName, Url, "s", Conexao, CodigoModulo);

                    // The profile row must be saved first because Gravar returns the id that
                    // SalvarPerfilEmpresa stamps on new company links.
                    tran = Conexao.BeginTransaction();
                    string idPerfil = Utils.Classes.Utilitarios.Gravar(Pagina, dr, Acao, Conexao, tran);
                    SalvarPerfilEmpresa(idPerfil, PerfilEmpresa, Acao, Conexao, tran);

                    // Changes in PerfilEmpresa are accepted only after the commit succeeds. A
                    // failed save therefore leaves the rows pending for another attempt.
                    tran.Commit();
                    PerfilEmpresa.AcceptChanges();
                    return true;
                }
                catch (Exception ex)
                {
                    try
                    {
                        // If Open or the audit setup fails, tran is still null and this call
                        // throws. The empty catch swallows that, so the original error message is
                        // the one rethrown.
                        tran.Rollback();
                    }
                    catch { }
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// Lists the company links of one profile, joined to EMPRESA for APELIDO and CNPJ, in
        /// link-id order.
        /// </summary>
        public DsPERFIL.PERFILEMPRESADataTable GetEmpresasByPerfil(string idPerfil)
        {
            try
            {
                using (DsPERFIL.PERFILEMPRESADataTable Retorno = new DsPERFIL.PERFILEMPRESADataTable())
                {
                    //Pesq para filtro inicial
                    Utils.Classes.READ.CamposPesq2 EntChave = new Utils.Classes.READ.CamposPesq2(1);
                    EntChave.ListaCampos[0].NomeCampo = "PE.IDPERFIL";
                    EntChave.ListaCampos[0].NomeParametro = "IDPERFIL";
                    EntChave.ListaCampos[0].TipoCampo = READ.DomTipoCampo.StringInt;
                    EntChave.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.Igual;
                    EntChave.ListaCampos[0].ValorPesquisa = idPerfil;

                    //Especifica os campos que serão selecionados 
                    StringBuilder Campos = new StringBuilder();
                    Campos.Append(@"PE.IDPERFILEMPRESA, PE.IDPERFIL, PE.IDEMPRESA, E.APELIDO, E.CNPJ");

                    Utils.Classes.READ.Pesquisar(Retorno, "PERFILEMPRESA PE, EMPRESA E", EntChave, Campos.ToString(), "PE.IDPERFILEMPRESA", "PE.IDEMPRESA = E.IDEMPRESA", ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                    return Retorno;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public bool SalvarPerfilEmpresa(string idPerfil, DsPERFIL.PERFILEMPRESADataTable PerfilEmpresa,
            AcoesPagina Acao, OleDbConnection cnx, OleDbTransaction tran)
        {           
            // GetChanges returns null when no row was added, modified or deleted. In that case
            // nothing is written.
            if (PerfilEmpresa.GetChanges() != null)
            {
                if (Acao == Utils.Classes.AcoesPagina.Incluir)
                {
                    // On insert only Added rows are taken, because a new profile cannot have
                    // existing links to modify or delete.
                    DataRow[] vdrPerfilEmpresa = PerfilEmpresa.Select("", "", DataViewRowState.Added);

                    for (int i = 0; i < vdrPerfilEmpresa.Length; i++)
                    {
                        // Each new link receives the profile id just generated, then is inserted
                        // row by row within the caller's transaction.
                        vdrPerfilEmpresa[i]["IDPERFIL"] = idPerfil;
                        Utils.Classes.Utilitarios.Gravar(null, vdrPerfilEmpresa[i], AcoesPagina.Incluir, cnx, tran);
                    }
                }
                else
                {
                    // For other actions, the whole change set (added, modified and deleted rows)
                    // goes to Gravar's batch overload. These rows must already carry their
                    // IDPERFIL.
                    Utils.Classes.Utilitarios.Gravar(PerfilEmpresa.GetChanges(), cnx, tran, true);
                }

                // The row states stay pending here: SalvarPerfil accepts them only after its
                // Commit, so a retry after any failure resends them.
                return true;
            }
            // Both paths report true. Failures surface only as exceptions from Gravar.
            return true;
        }

        /// <summary>
        /// Fetches the permission flags of one profile, identified by profile and module, for each
        /// access item joined to ITEMACESSO, ordered by the item's SEQUENCIA.
        /// </summary>
        public DsPERFIL.PERFILITEMACESSODataTable GetItemAcessoByPerfilModulo(decimal idPerfil, decimal idModulo)
        {
            try
            {
                using (DsPERFIL.PERFILITEMACESSODataTable Retorno = new DsPERFIL.PERFILITEMACESSODataTable())
                {
                    Utils.Classes.READ.CamposPesq EntChave = new Utils.Classes.READ.CamposPesq();
                    EntChave.FieldName[0] = "IDPERFIL";
                    // The decimal ids are turned into strings because the older CamposPesq filter
                    // holds its values as text in the FieldName and FieldValue arrays.
                    EntChave.FieldValue[0] = Convert.ToString(idPerfil);
                    EntChave.FieldName[1] = "IDMODULO";
                    EntChave.FieldValue[1] = Convert.ToString(idModulo);

                    //Especifica os campos que serão selecionados 
                    StringBuilder Campos = new StringBuilder();
                    // CompositeKey concatenates the two ids as text. For example, profile 12 with
                    // item 34 gives "1234".
                    Campos.Append(@"P.IDPERFIL, P.IDITEMACESSO, P.PERMITEVIS, P.PERMITEINC, P.PERMITEALT, P.PERMITEEXC, I.IDPERMISSAOPAI, GETTIPOOBJITEMACESSO(I.TIPOOBJ) AS TIPOOBJDESC,I.DESCRICAO AS DESCRICAOITEMACESSO, (CAST(P.IDPERFIL AS VARCHAR2(10)) || CAST(I.IDITEMACESSO AS VARCHAR2(10))) as CompositeKey");

                    Utils.Classes.READ.Pesquisar(Retorno,
                    "PERFILITEMACESSO P, ITEMACESSO I",
                    EntChave,
                    Campos.ToString(),
                    "I.SEQUENCIA",
                    "P.IDITEMACESSO = I.IDITEMACESSO", ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                    return Retorno;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
