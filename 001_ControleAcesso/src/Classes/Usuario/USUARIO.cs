/*
 * Reads and saves user records and their links to departments, profiles and local entries, and
 * also handles login checks, menu permission lookups and password generation. Each query method
 * fills a typed DsUSUARIO or DsMENU table. It describes search fields, a column list, the joined
 * tables, an ordering and optional fixed conditions, then passes them to READ.Pesquisar with the
 * "ConnectionString" connection string. SalvarUsuario writes the user row first, then hands the
 * generated id and its own connection and transaction to the department, profile and local savers,
 * so all rows commit or roll back together. Each save step first records audit parameters on that
 * connection through AUDITORIA, and most methods catch any exception and throw a new plain
 * Exception carrying only the original message.
 */
using System;
using System.Text;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Security.Cryptography;
using Utils.Classes;
using ControleAcesso.Classes.Menu;
using ControleAcesso.Classes.Auditoria;


namespace ControleAcesso.Classes.Usuario
{
    /// <summary>
    /// Has no fields, so an instance keeps no state between calls; every method builds its own
    /// tables and search descriptions on each call.
    /// </summary>
    public class USUARIO
    {

        /// <summary>
        /// Searches users by seven criteria. Each criterion is one CamposPesq2 entry holding a
        /// column, a parameter name, a field type, a comparison kind and the value passed in.
        /// Results are ordered by U.NOMECOMPLETO.
        /// </summary>
        public DsUSUARIO.USUARIODataTable GetUsuario(string nome, string login,
            string idusuario, string idDepartamento, string idEmpresa,
            string tipoAcesso, string situacao)
        {
            try
            {
                DsUSUARIO.USUARIODataTable dtbl = new DsUSUARIO.USUARIODataTable();
                READ.CamposPesq2 dfPesquisar = new READ.CamposPesq2(7);

                // Name and login are character fields compared with ComecaComOp; the id,
                // department, company, access type and situation entries are numeric fields
                // compared with IgualA.
                dfPesquisar.ListaCampos[0].NomeCampo = "U.NOMECOMPLETO";
                dfPesquisar.ListaCampos[0].NomeParametro = "nomeCompleto";
                dfPesquisar.ListaCampos[0].TipoCampo = READ.DomTipoCampo.Caracter;
                dfPesquisar.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.ComecaComOp;
                dfPesquisar.ListaCampos[0].ValorPesquisa = nome;

                dfPesquisar.ListaCampos[1].NomeCampo = "U.LOGIN";
                dfPesquisar.ListaCampos[1].NomeParametro = "login";
                dfPesquisar.ListaCampos[1].TipoCampo = READ.DomTipoCampo.Caracter;
                dfPesquisar.ListaCampos[1].TipoPesquisa = READ.DomTipoPesq.ComecaComOp;
                dfPesquisar.ListaCampos[1].ValorPesquisa = login;

                dfPesquisar.ListaCampos[2].NomeCampo = "U.IDUSUARIO";
                dfPesquisar.ListaCampos[2].NomeParametro = "idUsuario";
                dfPesquisar.ListaCampos[2].TipoCampo = READ.DomTipoCampo.Numerico;
                dfPesquisar.ListaCampos[2].TipoPesquisa = READ.DomTipoPesq.IgualA;
                dfPesquisar.ListaCampos[2].ValorPesquisa = idusuario;

                // The department and company criteria use the D alias, which exists only through
                // the LEFT JOINs built below.
                dfPesquisar.ListaCampos[3].NomeCampo = "D.IDDEPARTAMENTO";
                dfPesquisar.ListaCampos[3].NomeParametro = "idDepartamento";
                dfPesquisar.ListaCampos[3].TipoCampo = READ.DomTipoCampo.Numerico;
                dfPesquisar.ListaCampos[3].TipoPesquisa = READ.DomTipoPesq.IgualA;
                dfPesquisar.ListaCampos[3].ValorPesquisa = idDepartamento;

                dfPesquisar.ListaCampos[4].NomeCampo = "D.IDEMPRESA";
                dfPesquisar.ListaCampos[4].NomeParametro = "idEmpresa";
                dfPesquisar.ListaCampos[4].TipoCampo = READ.DomTipoCampo.Numerico;
                dfPesquisar.ListaCampos[4].TipoPesquisa = READ.DomTipoPesq.IgualA;
                dfPesquisar.ListaCampos[4].ValorPesquisa = idEmpresa;

                dfPesquisar.ListaCampos[5].NomeCampo = "U.TIPOACESSO";
                dfPesquisar.ListaCampos[5].NomeParametro = "tipoAcesso";
                dfPesquisar.ListaCampos[5].TipoCampo = READ.DomTipoCampo.Numerico;
                dfPesquisar.ListaCampos[5].TipoPesquisa = READ.DomTipoPesq.IgualA;
                dfPesquisar.ListaCampos[5].ValorPesquisa = tipoAcesso;

                dfPesquisar.ListaCampos[6].NomeCampo = "U.SITUACAO";
                dfPesquisar.ListaCampos[6].NomeParametro = "situacao";
                dfPesquisar.ListaCampos[6].TipoCampo = READ.DomTipoCampo.Numerico;
                dfPesquisar.ListaCampos[6].TipoPesquisa = READ.DomTipoPesq.IgualA;
                dfPesquisar.ListaCampos[6].ValorPesquisa = situacao;


                StringBuilder myStrFields = new StringBuilder();
                // DISTINCT is needed because the department joins give one row per user-department
                // link: a user in three departments would otherwise appear three times. The CASE
                // maps TIPOACESSO 1 to 'COLABORADOR' and every other value, including null, to
                // 'EXTERNO'.
                myStrFields.Append("DISTINCT(U.IDUSUARIO), U.LOGIN, U.NOMECOMPLETO, U.SENHA, U.SITUACAO, U.ALTSENHAPRXLOGIN, U.TIPOACESSO, U.CPF, U.EMAIL, CASE WHEN U.TIPOACESSO = 1 THEN 'COLABORADOR' ELSE 'EXTERNO' END AS TIPOACESSODESC ");

                StringBuilder myStrTable = new StringBuilder();
                myStrTable.Append("USUARIO U ");
                // The LEFT JOINs keep users that have no department link, with the D columns null,
                // unless a department or company criterion excludes them.
                myStrTable.Append("LEFT JOIN USUARIODEPARTAMENTO UDP ON U.IDUSUARIO = UDP.IDUSUARIO ");
                myStrTable.Append("LEFT JOIN DEPARTAMENTO D ON UDP.IDDEPARTAMENTO = D.IDDEPARTAMENTO ");

                // The null argument adds no fixed condition beyond the search fields.
                READ.Pesquisar(dtbl, myStrTable.ToString(), dfPesquisar, myStrFields.ToString(),
                               "U.NOMECOMPLETO", null, ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return dtbl;

            }
            catch (Exception ex)
            {
                // Rethrowing as a new Exception keeps only the message text; the original
                // exception type and stack trace do not reach the caller.
                throw new Exception(ex.Message);
            }
        }



        /// <summary>
        /// Searches users that have at least one ESCLOCALUSUARIO row, filtering on name, login, id,
        /// company, situation and idLocal. The list order differs from the parameter order, so
        /// index 6 holds idLocal.
        /// </summary>
        public DsUSUARIO.USUARIODataTable GetUsuarioExterno(string nome, string login, string idusuario, string idLocal,
            string idEmpresa, string situacao)
        {
            try
            {
                DsUSUARIO.USUARIODataTable dtbl = new DsUSUARIO.USUARIODataTable();
                READ.CamposPesq2 dfPesquisar = new READ.CamposPesq2(7);

                dfPesquisar.ListaCampos[0].NomeCampo = "U.NOMECOMPLETO";
                dfPesquisar.ListaCampos[0].NomeParametro = "nomeCompleto";
                dfPesquisar.ListaCampos[0].TipoCampo = READ.DomTipoCampo.Caracter;
                dfPesquisar.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.ComecaComOp;
                dfPesquisar.ListaCampos[0].ValorPesquisa = nome;

                dfPesquisar.ListaCampos[1].NomeCampo = "U.LOGIN";
                dfPesquisar.ListaCampos[1].NomeParametro = "login";
                dfPesquisar.ListaCampos[1].TipoCampo = READ.DomTipoCampo.Caracter;
                dfPesquisar.ListaCampos[1].TipoPesquisa = READ.DomTipoPesq.ComecaComOp;
                dfPesquisar.ListaCampos[1].ValorPesquisa = login;

                dfPesquisar.ListaCampos[2].NomeCampo = "U.IDUSUARIO";
                dfPesquisar.ListaCampos[2].NomeParametro = "idUsuario";
                dfPesquisar.ListaCampos[2].TipoCampo = READ.DomTipoCampo.Numerico;
                dfPesquisar.ListaCampos[2].TipoPesquisa = READ.DomTipoPesq.IgualA;
                dfPesquisar.ListaCampos[2].ValorPesquisa = idusuario;
                                

                dfPesquisar.ListaCampos[3].NomeCampo = "D.IDEMPRESA";
                dfPesquisar.ListaCampos[3].NomeParametro = "idEmpresa";
                dfPesquisar.ListaCampos[3].TipoCampo = READ.DomTipoCampo.Numerico;
                dfPesquisar.ListaCampos[3].TipoPesquisa = READ.DomTipoPesq.IgualA;
                dfPesquisar.ListaCampos[3].ValorPesquisa = idEmpresa;

                // The same situacao value filters both the user row and its ESCLOCALUSUARIO row,
                // under the two parameter names situacao1 and situacao2 so that each condition has
                // its own parameter.
                dfPesquisar.ListaCampos[4].NomeCampo = "U.SITUACAO";
                dfPesquisar.ListaCampos[4].NomeParametro = "situacao1";
                dfPesquisar.ListaCampos[4].TipoCampo = READ.DomTipoCampo.Numerico;
                dfPesquisar.ListaCampos[4].TipoPesquisa = READ.DomTipoPesq.IgualA;
                dfPesquisar.ListaCampos[4].ValorPesquisa = situacao;

                dfPesquisar.ListaCampos[5].NomeCampo = "ELU.SITUACAO";
                dfPesquisar.ListaCampos[5].NomeParametro = "situacao2";
                dfPesquisar.ListaCampos[5].TipoCampo = READ.DomTipoCampo.Numerico;
                dfPesquisar.ListaCampos[5].TipoPesquisa = READ.DomTipoPesq.IgualA;
                dfPesquisar.ListaCampos[5].ValorPesquisa = situacao;

                dfPesquisar.ListaCampos[6].NomeCampo = "ELU.IDLOCAL";
                dfPesquisar.ListaCampos[6].NomeParametro = "idlocal";
                dfPesquisar.ListaCampos[6].TipoCampo = READ.DomTipoCampo.Numerico;
                dfPesquisar.ListaCampos[6].TipoPesquisa = READ.DomTipoPesq.IgualA;
                dfPesquisar.ListaCampos[6].ValorPesquisa = idLocal;


                StringBuilder myStrFields = new StringBuilder();
                myStrFields.Append("DISTINCT(U.IDUSUARIO), U.LOGIN, U.NOMECOMPLETO, U.SENHA, U.SITUACAO, U.ALTSENHAPRXLOGIN, U.TIPOACESSO, U.CPF, U.EMAIL, CASE WHEN U.TIPOACESSO = 1 THEN 'COLABORADOR' ELSE 'EXTERNO' END AS TIPOACESSODESC ");

                StringBuilder myStrTable = new StringBuilder();
                myStrTable.Append("USUARIO U ");
                // The INNER JOIN drops users with no ESCLOCALUSUARIO row. A user linked to several
                // locals gives several rows until DISTINCT merges them.
                myStrTable.Append("INNER JOIN ESCLOCALUSUARIO ELU ON U.IDUSUARIO = ELU.IDUSUARIO ");
                myStrTable.Append("LEFT JOIN USUARIODEPARTAMENTO UDP ON U.IDUSUARIO = UDP.IDUSUARIO ");
                myStrTable.Append("LEFT JOIN DEPARTAMENTO D ON UDP.IDDEPARTAMENTO = D.IDDEPARTAMENTO ");

                READ.Pesquisar(dtbl, myStrTable.ToString(), dfPesquisar, myStrFields.ToString(),
                               "U.NOMECOMPLETO", null, ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return dtbl;

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// Lists users that meet fixed conditions and have no ESCLOCALUSUARIO row at all, filtered
        /// by the company of their departments.
        /// </summary>
        public DsUSUARIO.USUARIODataTable GetUsuarioExternoNaoRelacionado(string idEmpresa)
        {
            try
            {
                DsUSUARIO.USUARIODataTable dtbl = new DsUSUARIO.USUARIODataTable();
                READ.CamposPesq2 dfPesquisar = new READ.CamposPesq2(1);


                dfPesquisar.ListaCampos[0].NomeCampo = "D.IDEMPRESA";
                dfPesquisar.ListaCampos[0].NomeParametro = "idempresa";
                dfPesquisar.ListaCampos[0].TipoCampo = READ.DomTipoCampo.Numerico;
                dfPesquisar.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.IgualA;
                dfPesquisar.ListaCampos[0].ValorPesquisa = idEmpresa;
                

                StringBuilder myStrFields = new StringBuilder();
                myStrFields.Append("DISTINCT(U.IDUSUARIO), U.LOGIN, U.NOMECOMPLETO, U.SENHA, U.SITUACAO, U.ALTSENHAPRXLOGIN, U.TIPOACESSO, U.CPF, U.EMAIL, CASE WHEN U.TIPOACESSO = 1 THEN 'COLABORADOR' ELSE 'EXTERNO' END AS TIPOACESSODESC ");

                StringBuilder myStrTable = new StringBuilder();
                myStrTable.Append("USUARIO U ");
                myStrTable.Append("LEFT JOIN USUARIODEPARTAMENTO UDP ON U.IDUSUARIO = UDP.IDUSUARIO ");
                myStrTable.Append("LEFT JOIN DEPARTAMENTO D ON UDP.IDDEPARTAMENTO = D.IDDEPARTAMENTO ");

                // The fixed condition keeps users with SITUACAO '1' and TIPOACESSO '2', a value
                // the CASE column shows as 'EXTERNO'. It excludes any user id present in
                // ESCLOCALUSUARIO for any local.
                READ.Pesquisar(dtbl, myStrTable.ToString(), dfPesquisar, myStrFields.ToString(),
                               "U.NOMECOMPLETO", "U.SITUACAO = '1' AND U.TIPOACESSO = '2' AND U.IDUSUARIO NOT IN (SELECT ELU.IDUSUARIO FROM ESCLOCALUSUARIO ELU)", ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return dtbl;

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        

        /// <summary>
        /// The INNER JOINs here mean only users with at least one department link can match. The
        /// department criterion sits on the link table UDP rather than on D; both hold the same id
        /// through the join.
        /// </summary>
        public DsUSUARIO.USUARIODataTable GetUsuarioByIdEmpresaIdDepartamento(string idEmpresa, string idDepartamento)
        {
            try 
            {
                DsUSUARIO.USUARIODataTable dtbl = new DsUSUARIO.USUARIODataTable();
                READ.CamposPesq2 dfPesquisar = new READ.CamposPesq2(2);

                dfPesquisar.ListaCampos[0].NomeCampo = "D.IDEMPRESA";
                dfPesquisar.ListaCampos[0].NomeParametro = "idEmpresa";
                dfPesquisar.ListaCampos[0].TipoCampo = READ.DomTipoCampo.Numerico;
                dfPesquisar.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.IgualA;
                dfPesquisar.ListaCampos[0].ValorPesquisa = idEmpresa;
                
                dfPesquisar.ListaCampos[1].NomeCampo = "UDP.IDDEPARTAMENTO";
                dfPesquisar.ListaCampos[1].NomeParametro = "idDepartamento";
                dfPesquisar.ListaCampos[1].TipoCampo = READ.DomTipoCampo.Numerico;
                dfPesquisar.ListaCampos[1].TipoPesquisa = READ.DomTipoPesq.IgualA;
                dfPesquisar.ListaCampos[1].ValorPesquisa = idDepartamento;


                StringBuilder myStrFields = new StringBuilder();
                myStrFields.Append("DISTINCT(U.IDUSUARIO), U.LOGIN, U.NOMECOMPLETO, U.SENHA, U.SITUACAO, U.ALTSENHAPRXLOGIN, U.TIPOACESSO, U.CPF, U.EMAIL, CASE WHEN U.TIPOACESSO = 1 THEN 'COLABORADOR' ELSE 'EXTERNO' END AS TIPOACESSODESC ");

                StringBuilder myStrTable = new StringBuilder();
                myStrTable.Append("USUARIO U ");
                myStrTable.Append("INNER JOIN USUARIODEPARTAMENTO UDP ON U.IDUSUARIO = UDP.IDUSUARIO ");
                myStrTable.Append("INNER JOIN DEPARTAMENTO D ON UDP.IDDEPARTAMENTO = D.IDDEPARTAMENTO ");

                READ.Pesquisar(dtbl, myStrTable.ToString(), dfPesquisar, myStrFields.ToString(),
                               "U.NOMECOMPLETO", null, ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return dtbl;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// Turns the previous search into ListItem entries for a drop-down, passing IDUSUARIO as
        /// the value column and NOMECOMPLETO as the text column.
        /// </summary>
        public ListItem[] GetListaUsuarioByIdEmpresaIdDepartamento(string idEmpresa, string idDepartamento)
        {
            try
            {
                return (Utilitarios.MontaListaDropDown((DataTable)GetUsuarioByIdEmpresaIdDepartamento(idEmpresa, idDepartamento), "IDUSUARIO", "NOMECOMPLETO"));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Saves a user and its dependent rows in one transaction and returns the user id produced
        /// by the main write. The user row's action comes from Utilitarios.GetAcao(). Acao only
        /// decides how departments are saved and whether the ESCLOCALUSUARIO link is created.
        /// </summary>
        public decimal SalvarUsuario(DataRow dr, string LoginUsuario, string idEmpresaLogada, string idUsuarioLogado, string SiglaModulo, string UserHostName, string Url,
            System.Web.UI.Control Pagina, DsUSUARIO.USUARIODEPARTAMENTODataTable UsuarioDepartamento, DsUSUARIO.USUARIOPERFILDataTable UsuarioPerfil, AcoesPagina Acao, decimal? idLocalEsc = null)
        {
            // The using block disposes the connection on every path, after either Commit or
            // Rollback.
            using (OleDbConnection cnx = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                OleDbTransaction tran = null;
                try
                {
                    cnx.Open();

                    // This audit call runs on the open connection before the transaction starts
                    // and without a transaction argument, unlike the nested saves, which pass
                    // tran.
                    int Operac = 6;
                    AUDITORIA oAudi = new AUDITORIA();
                    oAudi.SetarParametrosAuditoria(idEmpresaLogada, idUsuarioLogado, SiglaModulo, UserHostName, Url, "s", cnx, Operac);


                    tran = cnx.BeginTransaction();

                    // The returned id, as text, is what the child tables receive as IDUSUARIO. A
                    // null table argument below skips that child save.
                    string idUsuarioGerado = Utilitarios.Gravar(Pagina, dr, Utilitarios.GetAcao(), cnx, tran);

                    if (UsuarioDepartamento != null)
                        SalvarUsuarioDepartamento(idUsuarioGerado, UsuarioDepartamento, Acao,
                             cnx, tran, idEmpresaLogada, idUsuarioLogado, SiglaModulo, UserHostName, Url);

                    if (UsuarioPerfil != null)
                        SalvarUsuarioPerfil(idUsuarioGerado, UsuarioPerfil,
                             cnx, tran, idEmpresaLogada, idUsuarioLogado, SiglaModulo, UserHostName, Url);

                    // Only on an insert with an idLocalEsc is a single ESCLOCALUSUARIO row added,
                    // built from idLocalEsc, the new id and 1, and saved on the same connection
                    // and transaction. For example, idLocalEsc 4 with a generated id "57" gives a
                    // row from 4, 57 and 1.
                    if (Acao == AcoesPagina.Incluir)
                    {
                        if (idLocalEsc != null)
                        {
                            DsUSUARIO.ESCLOCALUSUARIODataTable myesclocalusuario = new DsUSUARIO.ESCLOCALUSUARIODataTable();
                            myesclocalusuario.AddESCLOCALUSUARIORow((decimal)idLocalEsc, Decimal.Parse(idUsuarioGerado), 1);
                            SalvarEscLocalUsuario(myesclocalusuario,
                                 cnx, tran, idEmpresaLogada, idUsuarioLogado, SiglaModulo, UserHostName, Url);
                        }
                    }


                    // Commit comes after every child save, so a failure in any of them also rolls
                    // back the user row.
                    tran.Commit();

                    return decimal.Parse(idUsuarioGerado);
                }
                catch (Exception ex)
                {
                    // tran is still null when the failure happened before BeginTransaction, for
                    // example on Open or in the audit call. In that case nothing is rolled back
                    // and only the message is rethrown.
                    if (tran != null)
                        tran.Rollback();
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// Loads every profile of a user with the profile description and the upper-cased module
        /// description, ordered by profile description. CompositeKey joins the two ids as text, so
        /// user 12 with profile 3 gives "123".
        /// </summary>
        public DsUSUARIO.USUARIOPERFILDataTable GetPerfilByUsuario(decimal idUsuario)
        {
            try
            {
                DsUSUARIO.USUARIOPERFILDataTable dtUP = new DsUSUARIO.USUARIOPERFILDataTable();
                // The CamposPesq form fills parallel FieldName and FieldValue arrays; slot 0 here
                // holds the user id as text.
                READ.CamposPesq dfPesquisar = new READ.CamposPesq();
                dfPesquisar.FieldName[0] = "IDUSUARIO";
                dfPesquisar.FieldValue[0] = Convert.ToString(idUsuario);


                StringBuilder myStrFields = new StringBuilder();
                myStrFields.Append(@"U.IDUSUARIO, U.IDPERFIL, P.DESCRICAO AS DESCRICAOPERFIL, 
                    UPPER(M.DESCRICAO) AS DESCRICAOMODULO,
                    (CAST(U.IDUSUARIO AS VARCHAR2(10)) || CAST(U.IDPERFIL AS VARCHAR2(10))) as CompositeKey");

                // The tables are joined through the fixed condition text rather than through JOIN
                // clauses.
                READ.Pesquisar(dtUP, "USUARIOPERFIL U, PERFIL P, MODULO M", dfPesquisar, myStrFields.ToString(),
                "P.DESCRICAO", "U.IDPerfil = P.IDPerfil AND P.IDMODULO = M.IDMODULO", ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return dtUP;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Saves pending profile rows on the caller's connection and transaction, which must
        /// already be open and started. Nothing happens when the table has no changes.
        /// </summary>
        public void SalvarUsuarioPerfil(string idUsuarioGerado, DsUSUARIO.USUARIOPERFILDataTable usuarioPerfil, OleDbConnection cnx, OleDbTransaction tran,
            string idEmpresaLogada, string idUsuarioLogado, string SiglaModulo, string UserHostName, string Url)
        {
            if (usuarioPerfil.GetChanges() != null)
            {
                try
                {
                    int Operac = 8;
                    AUDITORIA oAudi = new AUDITORIA();
                    oAudi.SetarParametrosAuditoria(idEmpresaLogada.ToString(), idUsuarioLogado.ToString(), SiglaModulo, UserHostName, Url, 
                        "s", cnx, Operac, tran);

                    // Only rows in Added state whose IDUSUARIO is zero or negative get the new
                    // user id. For example, an added row with IDUSUARIO -1 becomes "57" when the
                    // generated id is "57". Added rows with a positive id and all modified or
                    // deleted rows keep their values.
                    DataRow[] miscolDataRow = usuarioPerfil.Select("IDUSUARIO <= 0", "", DataViewRowState.Added);

                    foreach (DataRow item in miscolDataRow)
                    {
                        item["IDUSUARIO"] = idUsuarioGerado;
                    }

                    // The whole table is then written, so rows changed in other ways are saved in
                    // the same transaction.
                    Utilitarios.Gravar(usuarioPerfil, cnx, tran);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// Loads the user's department links with the department description and company nickname,
        /// ordered by department description. CompositeKey concatenates IDUSUARIO and
        /// IDDEPARTAMENTO as text.
        /// </summary>
        public DsUSUARIO.USUARIODEPARTAMENTODataTable GetDepartamentoByUsuario(decimal idUsuario)
        {
            try
            {
                DsUSUARIO.USUARIODEPARTAMENTODataTable dtUD = new DsUSUARIO.USUARIODEPARTAMENTODataTable();
                READ.CamposPesq dfPesquisar = new READ.CamposPesq();
                dfPesquisar.FieldName[0] = "IDUSUARIO";
                dfPesquisar.FieldValue[0] = Convert.ToString(idUsuario);


                StringBuilder myStrFields = new StringBuilder();
                myStrFields.Append(@"UD.IDUSUARIO, UD.IDDEPARTAMENTO, UD.SITUACAO, D.DESCRICAO AS DESCDEPARTAMENTO, E.APELIDO AS NOMEEMPRESA,
                    (CAST(UD.IDUSUARIO AS VARCHAR2(10)) || CAST(UD.IDDEPARTAMENTO AS VARCHAR2(10))) as CompositeKey");

                READ.Pesquisar(dtUD, "USUARIODEPARTAMENTO UD, DEPARTAMENTO D, EMPRESA E", dfPesquisar, myStrFields.ToString(),
                "D.DESCRICAO", "UD.IDDepartamento = D.IDDepartamento AND D.IDEmpresa = E.IDEmpresa",
                ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return dtUD;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns the department of the user's link with UD.SITUACAO 1 in the given company. When
        /// several links match, the first in D.DESCRICAO order is returned. No match raises an
        /// exception whose message says no department is related to the user.
        /// </summary>
        public decimal GetIdDepartamentoAtivoByUsuario(decimal idUsuario, decimal idEmpresa)
        {
            try
            {
                DsUSUARIO.USUARIODEPARTAMENTODataTable dtUD = new DsUSUARIO.USUARIODEPARTAMENTODataTable();
                READ.CamposPesq dfPesquisar = new READ.CamposPesq();
                // Slots 0 to 2 combine user, company and situation, all passed through the same
                // parallel arrays.
                dfPesquisar.FieldName[0] = "UD.IDUSUARIO";
                dfPesquisar.FieldValue[0] = Convert.ToString(idUsuario);
                dfPesquisar.FieldName[1] = "E.IDEMPRESA";
                dfPesquisar.FieldValue[1] = Convert.ToString(idEmpresa);
                dfPesquisar.FieldName[2] = "UD.SITUACAO";
                dfPesquisar.FieldValue[2] = Convert.ToString(1);


                StringBuilder myStrFields = new StringBuilder();
                myStrFields.Append(@"UD.IDUSUARIO, UD.IDDEPARTAMENTO, UD.SITUACAO, D.DESCRICAO AS DESCDEPARTAMENTO, E.APELIDO AS NOMEEMPRESA,
                    (CAST(UD.IDUSUARIO AS VARCHAR2(10)) || CAST(UD.IDDEPARTAMENTO AS VARCHAR2(10))) as CompositeKey");

                READ.Pesquisar(dtUD, "USUARIODEPARTAMENTO UD, DEPARTAMENTO D, EMPRESA E", dfPesquisar, myStrFields.ToString(),
                "D.DESCRICAO", "UD.IDDepartamento = D.IDDepartamento AND D.IDEmpresa = E.IDEmpresa",
                ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                // An empty result becomes an exception here, so callers always receive either a
                // department id or an error.
                if ((dtUD != null) && (dtUD.Rows.Count > 0))
                {
                    return dtUD[0].IDDEPARTAMENTO;
                }
                else
                {
                    throw new Exception("Nenhum Departamento está Relacionado ao Usuário ! A Operação não pode ser Realizada! ");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Saves department links either inside a caller's transaction or on their own. autonoma
        /// depends only on whether a connection was passed in. Only when none was passed does this
        /// method create, commit, roll back and dispose its own connection; with a caller's
        /// connection it never commits. Returns true, including when there is nothing to save.
        /// </summary>
        public bool SalvarUsuarioDepartamento(string idUsuarioGerado, DsUSUARIO.USUARIODEPARTAMENTODataTable UsuarioDepartamento, AcoesPagina Acao,
            OleDbConnection cnx, OleDbTransaction tran, string idEmpresaLogada, string idUsuarioLogado, string SiglaModulo, string UserHostName, string Url)
        {
            bool autonoma = cnx == null;

            if (UsuarioDepartamento.GetChanges() != null)
            {
                try
                {
                    if (cnx == null)
                    {
                        cnx = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                    }

                    // Open and BeginTransaction run only when needed, so a connection the caller
                    // already opened, and its transaction, are reused as given.
                    if (cnx.State != System.Data.ConnectionState.Open)
                        cnx.Open();
                    if (tran == null)
                        tran = cnx.BeginTransaction();


                    int Operac = 9;
                    AUDITORIA oAudi = new AUDITORIA();
                    oAudi.SetarParametrosAuditoria(idEmpresaLogada, idUsuarioLogado, SiglaModulo, UserHostName, Url, "s", cnx, Operac, tran);

                    // On an insert with a generated id, each Added row gets that id and is written
                    // one at a time as an insert. In any other case, such as editing an existing
                    // user, the whole table is written through the overload that takes true.
                    if (Acao == AcoesPagina.Incluir && idUsuarioGerado != null && idUsuarioGerado != String.Empty)
                    {
                        DataRow[] miscolDataRow = UsuarioDepartamento.Select("", "", DataViewRowState.Added);

                        for (int i = 0; i < miscolDataRow.Length; i++)
                        {
                            miscolDataRow[i]["IDUSUARIO"] = idUsuarioGerado;
                            Utilitarios.Gravar(null, miscolDataRow[i], AcoesPagina.Incluir, cnx, tran);
                        }


                    }
                    else
                        Utilitarios.Gravar(UsuarioDepartamento, cnx, tran, true);

                    if (autonoma)
                        tran.Commit();

                    // AcceptChanges marks all rows unchanged, so a later call with the same table
                    // finds no changes and returns true without writing.
                    UsuarioDepartamento.AcceptChanges();

                    return true;
                }
                catch (Exception oErro)
                {

                    // A failed rollback is swallowed, so the exception rethrown is always the one
                    // from the save itself.
                    try
                    {
                        if (autonoma)
                            tran.Rollback();
                    }
                    catch
                    {
                    }

                    throw new Exception(oErro.Message);
                }
                finally
                {
                    // A connection opened here is closed here.
                    if (autonoma && cnx != null)
                        cnx.Dispose();
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Lists the companies a user reaches through department links, ordered by company
        /// nickname. DISTINCT gives one row per company: with two departments in the same company,
        /// the two joined rows are identical and merge.
        /// </summary>
        public DsUSUARIO.USUARIOEMPRESADataTable GetEmpresaByUsuario(decimal idUsuario)
        {
            try
            {
                DsUSUARIO.USUARIOEMPRESADataTable dtEmpresa = new DsUSUARIO.USUARIOEMPRESADataTable();
                READ.CamposPesq2 dfPesquisar = new READ.CamposPesq2(1);
                dfPesquisar.ListaCampos[0].NomeCampo = "UD.IDUSUARIO";
                dfPesquisar.ListaCampos[0].NomeParametro = "IDUSUARIO";
                dfPesquisar.ListaCampos[0].TipoCampo = READ.DomTipoCampo.Numerico;
                dfPesquisar.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.IgualA;
                dfPesquisar.ListaCampos[0].ValorPesquisa = idUsuario.ToString();


                READ.Pesquisar(dtEmpresa, "USUARIODEPARTAMENTO UD, DEPARTAMENTO D, EMPRESA E", dfPesquisar,
                "DISTINCT(E.IDEMPRESA) AS IDEMPRESA, UD.IDUSUARIO, E.APELIDO", "E.APELIDO", "UD.IDDEPARTAMENTO = D.IDDEPARTAMENTO AND D.IDEMPRESA = E.IDEMPRESA",
                 ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return dtEmpresa;

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }

        /// <summary>
        /// Turns that company list into ListItem entries with IDEMPRESA as the value and APELIDO as
        /// the text.
        /// </summary>
        public ListItem[] GetListaEmpresaByUsuario(decimal idUsuario)
        {
            try
            {
                return (Utilitarios.MontaListaDropDown((DataTable)GetEmpresaByUsuario(idUsuario), "IDEMPRESA", "APELIDO"));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }

        /// <summary>
        /// Writes pending ESCLOCALUSUARIO rows on the caller's open connection and transaction
        /// after setting audit parameters. A table without changes is skipped.
        /// </summary>
        public void SalvarEscLocalUsuario(DsUSUARIO.ESCLOCALUSUARIODataTable escLocalUsuario, OleDbConnection cnx, OleDbTransaction tran,
            string idEmpresaLogada, string idUsuarioLogado, string SiglaModulo, string UserHostName, string Url)
        {
            if (escLocalUsuario.GetChanges() != null)
            {
                try
                {
                    int Operac = 12;
                    AUDITORIA oAudi = new AUDITORIA();
                    oAudi.SetarParametrosAuditoria(idEmpresaLogada.ToString(), idUsuarioLogado.ToString(), SiglaModulo, UserHostName, Url, "s", cnx, Operac, tran);


                    Utilitarios.Gravar(escLocalUsuario, cnx, tran);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// Looks up users whose LOGIN equals the given login and whose SENHA equals the MD5 hex
        /// hash of the given password, computed with FormsAuthentication. A wrong login or password
        /// yields an empty table rather than an exception. SITUACAO and ALTSENHAPRXLOGIN come back
        /// in the row and are not checked here.
        /// </summary>
        public DsUSUARIO.USUARIODataTable AutenticarUsuario(string login, string senha)
        {
            try
            {
                // SENHA must hold hash text in this same format for the comparison to match.
                string senhaCript = FormsAuthentication.HashPasswordForStoringInConfigFile(senha, "MD5");
                DsUSUARIO.USUARIODataTable dsUsuario = new DsUSUARIO.USUARIODataTable();
                READ.CamposPesq dfPesquisar = new READ.CamposPesq();

                dfPesquisar.FieldName[0] = "LOGIN";
                dfPesquisar.FieldValue[0] = login;

                dfPesquisar.FieldName[1] = "SENHA";
                dfPesquisar.FieldValue[1] = senhaCript;

                READ.Pesquisar(dsUsuario, "USUARIO", dfPesquisar, @"IDUSUARIO, LOGIN, NOMECOMPLETO, SENHA, SITUACAO, ALTSENHAPRXLOGIN, TIPOACESSO, CPF, EMAIL, CASE WHEN TIPOACESSO = 1 THEN 'COLABORADOR' ELSE 'EXTERNO' END AS TIPOACESSODESC",
                "NOMECOMPLETO", null, ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return dsUsuario;

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }

        /// <summary>
        /// Returns the menu items a user may reach in one module and company, one row per item,
        /// with permission flags combined across all the user's profiles. The module is matched on
        /// MD.SIGLA using the idModulo argument.
        /// </summary>
        public DsMENU.CarregaMenuDataTable GetItemAcessoByUsuario(decimal idUsuario, string idEmpresa, string idModulo)
        {
            try
            {
                DsMENU.CarregaMenuDataTable dtbl =
                         new DsMENU.CarregaMenuDataTable();

                READ.CamposPesq2 df = new READ.CamposPesq2(2);

                df.ListaCampos[0].NomeCampo = "UP.IDUSUARIO";
                df.ListaCampos[0].NomeParametro = "IDUSUARIO";
                df.ListaCampos[0].TipoCampo = READ.DomTipoCampo.Numerico;
                df.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.IgualA;
                df.ListaCampos[0].ValorPesquisa = idUsuario.ToString();

                df.ListaCampos[1].NomeCampo = "MD.SIGLA";
                df.ListaCampos[1].NomeParametro = "SIGLA";
                df.ListaCampos[1].TipoCampo = READ.DomTipoCampo.Caracter;
                df.ListaCampos[1].TipoPesquisa = READ.DomTipoPesq.IgualA;
                df.ListaCampos[1].ValorPesquisa = idModulo;

                StringBuilder myStrTable = new StringBuilder();
                myStrTable.Append(@"MODULO MD, ITEMACESSO IA, PERFILITEMACESSO PIA, USUARIOPERFIL UP, PERFIL PF");

                StringBuilder myStrFields = new StringBuilder();

                // Because the GROUP BY merges an item's rows into one, each MAX keeps the largest
                // value of its permission column among the profiles that reach the item.
                myStrFields.Append(
                    @"IA.IDITEMACESSO, IA.DESCRICAO, IA.SEQUENCIA, IA.SITUACAO, IA.IDPERMISSAOPAI, 
                    IA.URL, IA.EXIBEMENU, IA.IDMODULO, IA.TIPOOBJ, IA.NOMEOBJ, 
                    MAX(PIA.PERMITEVIS) PERMITEVIS, MAX(PIA.PERMITEINC) PERMITEINC, MAX(PIA.PERMITEALT) 
                    PERMITEALT, MAX(PIA.PERMITEEXC) PERMITEEXC, MAX(MD.SIGLA) as SIGLAMODULO, MAX(MD.DESCRICAO) as DESCMODULO ");


                // A null or empty company becomes "-1", and any text that long.TryParse rejects
                // also becomes -1, so the subquery always receives a whole number. For example,
                // "15" stays 15 and "abc" becomes -1.
                if ((idEmpresa == null) || (idEmpresa == String.Empty))
                {
                    idEmpresa = "-1";
                }

                long idEmpresaNumerico;
                if (!long.TryParse(idEmpresa, out idEmpresaNumerico))
                {
                    idEmpresaNumerico = -1;
                }

                StringBuilder myStrWhere = new StringBuilder();
                // Joins module, items, profile permissions, user profiles and profiles, and keeps
                // only profiles linked to the company in PERFILEMPRESA. The GROUP BY is carried
                // inside the condition text so that each item yields one row.
                myStrWhere.Append(
                   @"MD.IDMODULO = IA.IDMODULO AND IA.IDITEMACESSO = PIA.IDITEMACESSO AND UP.IDPERFIL = PIA.IDPERFIL AND
                        PIA.IDPERFIL = PF.IDPERFIL AND PF.IDMODULO = MD.IDMODULO
                        AND (PF.IDPERFIL IN (SELECT PE.IDPERFIL 
                                                  FROM PERFILEMPRESA PE 
                                                  WHERE PE.IDPERFIL = PF.IDPERFIL AND PE.IDEMPRESA = " + idEmpresaNumerico.ToString() + @"))
                        GROUP BY IA.IDITEMACESSO, IA.DESCRICAO, IA.SEQUENCIA, IA.SITUACAO, IA.IDPERMISSAOPAI, IA.URL, 
                        IA.EXIBEMENU, IA.IDMODULO, IA.TIPOOBJ, IA.NOMEOBJ");

                // Groups items by parent id, highest first, and orders items under the same parent
                // by SEQUENCIA.
                READ.Pesquisar(dtbl, myStrTable.ToString(), df,
                myStrFields.ToString(), "IA.IDPERMISSAOPAI DESC, IA.SEQUENCIA", myStrWhere.ToString(),
                ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                return dtbl;

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds a random password from the hexadecimal characters of a new Guid's text with the
        /// dashes removed, a 32-character string. maxSize falls between 6 and 10, and the loop runs
        /// from 0 through maxSize inclusive, so the result has 7 to 11 characters. For example,
        /// maxSize 8 gives 9 characters.
        /// </summary>
        public string GerarSenha()
        {
            String novaSenha = Guid.NewGuid().ToString().Replace("-", "");

            using (RNGCryptoServiceProvider randon = new RNGCryptoServiceProvider())
            {
                int maxSize = ProximoAleatorio(randon, 6, 11);
                string novaSenhaGerada = string.Empty;

                for (int y = 0; y <= maxSize; y++)
                {
                    // Each character comes from a position that ProximoAleatorio draws between 1
                    // and one less than the string length, using the same cryptographic generator.
                    novaSenhaGerada += novaSenha.Substring(ProximoAleatorio(randon, 1, novaSenha.Length), 1);
                }
                return novaSenhaGerada;
            }
        }

        /// <summary>
        /// Returns a value from minimo up to maximo - 1. Four random bytes become an unsigned
        /// integer, and its remainder by the range width is added to minimo. For example, minimo 6,
        /// maximo 11 and valor 1003 give 1003 % 5 = 3 and a result of 9. maximo must be greater
        /// than minimo: equal bounds make the width 0, and the remainder throws
        /// DivideByZeroException.
        /// </summary>
        private static int ProximoAleatorio(RandomNumberGenerator gerador, int minimo, int maximo)
        {
            byte[] bytes = new byte[4];
            gerador.GetBytes(bytes);
            uint valor = BitConverter.ToUInt32(bytes, 0);
            return minimo + (int)(valor % (uint)(maximo - minimo));
        }

        /// <summary>
        /// Replaces a user's password with a value the caller has already hashed and sets
        /// ALTSENHAPRXLOGIN. This runs in one transaction, after recording audit parameters with
        /// the same operation code as SalvarUsuario.
        /// </summary>
        public void AlteraSenhaUsuario(string idUsuario, string novaSenhaCriptografada, decimal alteraSenhaPrxLogin,
            string idEmpresaLogada, string idUsuarioLogado, string siglaModulo, string userHostName, string url)
        {
            using (OleDbConnection cnx = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                OleDbTransaction tran = null;
                try
                {
                    cnx.Open();

                    int Operac = 6;
                    AUDITORIA oAudi = new AUDITORIA();
                    oAudi.SetarParametrosAuditoria(idEmpresaLogada, idUsuarioLogado, siglaModulo, userHostName, url, "s", cnx, Operac);


                    tran = cnx.BeginTransaction();

                    // The row is read through GetUsuario, which queries with its own connection
                    // string outside this transaction. If no user has that id, indexing [0] throws
                    // and the transaction is rolled back.
                    DsUSUARIO.USUARIORow mylinha = GetUsuario(null, null, idUsuario, null, null, null, null)[0];

                    mylinha.SENHA = novaSenhaCriptografada;
                    mylinha.ALTSENHAPRXLOGIN = alteraSenhaPrxLogin;

                    // Only SENHA and ALTSENHAPRXLOGIN are changed on the loaded row before it is
                    // written with the Alterar action.
                    Utilitarios.Gravar(null, mylinha, AcoesPagina.Alterar, cnx, tran);

                    tran.Commit();
                }
                catch (Exception ex)
                {
                    if (tran != null)
                        tran.Rollback();
                    throw new Exception(ex.Message);
                }

            }
        }





    }
}
