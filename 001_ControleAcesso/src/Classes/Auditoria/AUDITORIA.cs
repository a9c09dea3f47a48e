/*
 * Writes audit records by calling the stored procedure Auditar, and reads them back as typed audit
 * tables with the company, user and module names joined in. The four write methods differ only in
 * provider (OleDb or OracleClient) and in whether the command joins a transaction supplied by the
 * caller. Each one builds a new command on the caller's connection, opens that connection if
 * needed, binds seven positional parameters, runs the command and disposes it. The two read
 * methods describe their filters as READ.CamposPesq2 entries and pass them to READ.Pesquisar,
 * together with fixed FROM, column and ORDER BY text and the configured ConnectionString.
 * GetAuditoriaComposta also appends IN lists for the pk columns, which MontaListaIn builds from
 * comma-separated text.
 */
using System;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Data.OracleClient;

using Utils.Classes;

namespace ControleAcesso.Classes.Auditoria
{
    /// <summary>
    /// Has no fields, so every method works only from its arguments and, for reads, the connection
    /// string named ConnectionString in the configuration file.
    /// </summary>
    public class AUDITORIA
    {
        /// <summary>
        /// OleDb write without a transaction: no Transaction is set on the command. The connection
        /// is opened here when closed but never closed, so the caller owns its lifetime and must
        /// close it afterwards.
        /// </summary>
        public void SetarParametrosAuditoria(String idEmpresa,
                                             String idUsuario,
                                             String siglaModulo,
                                             String estacaoTrabalho,
                                             String url,
                                             String auditar,
                                             OleDbConnection cnx,
                                             int idFuncionalidade)
        {
            // The braces after the constructor are a plain block that groups the setup. The
            // command calls the stored procedure Auditar by name, so CommandText must match the
            // procedure's name in the database.
            OleDbCommand cmdProc = new OleDbCommand();
            {
                cmdProc.CommandType = CommandType.StoredProcedure;
                cmdProc.CommandText = "Auditar";
                cmdProc.Connection = cnx;
            }

            // Opening happens before the try, so a failure to open reaches the caller directly
            // rather than through the catch below. An already open connection is left as it is.
            if(cnx.State != ConnectionState.Open)
            {
                cnx.Open();
            }

            try
            {
                cmdProc.Parameters.Clear();
                // OleDb binds parameters by position, not by name, so these seven must stay in the
                // order the procedure declares its arguments. AddWithValue stores its second
                // argument as the initial Value, and the index assignments below replace it.
                cmdProc.Parameters.AddWithValue("vIdEmpresa", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vIdUsuario", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vSiglaModulo", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vEstacaoTrabalho", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vURL", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vAuditar", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vIdFuncionalidade", OleDbType.Char);

                // Indexes 0 to 6 match the order of the Add calls above. Reordering one list
                // without the other sends values to the wrong procedure arguments.
                cmdProc.Parameters[0].Value = idEmpresa;
                cmdProc.Parameters[1].Value = idUsuario;
                cmdProc.Parameters[2].Value = siglaModulo;
                cmdProc.Parameters[3].Value = estacaoTrabalho;
                cmdProc.Parameters[4].Value = url;
                cmdProc.Parameters[5].Value = auditar;
                cmdProc.Parameters[6].Value = idFuncionalidade;

                // Runs the procedure for its side effect only; the row count it returns is
                // discarded.
                cmdProc.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Any failure in binding or execution reaches the caller as a plain Exception
                // carrying only the message text. The provider-specific exception type and the
                // inner exception are not kept, so callers can only catch Exception.
                throw new Exception(ex.Message);
            }
            finally
            {
                // Runs on success and on failure, releasing the command while leaving the
                // connection open for the caller.
                cmdProc.Dispose();
            }
        }

        /// <summary>
        /// Same as the overload above, but the command joins tran, so the audit row commits or
        /// rolls back together with the caller's other work. When tran is non-null it was begun on
        /// an already open cnx, so the Open branch below only matters when tran is null.
        /// </summary>
        public void SetarParametrosAuditoria(String idEmpresa,
                                             String idUsuario,
                                             String siglaModulo,
                                             String estacaoTrabalho,
                                             String url,
                                             String auditar,
                                             OleDbConnection cnx,
                                             int idFuncionalidade,
                                             OleDbTransaction tran)
        {
            OleDbCommand cmdProc = new OleDbCommand();
            {
                cmdProc.CommandType = CommandType.StoredProcedure;
                cmdProc.CommandText = "Auditar";
                cmdProc.Connection = cnx;
                // Ties the command to the caller's transaction. This method never commits or rolls
                // back, so that decision stays with the caller.
                cmdProc.Transaction = tran;
            }

            if(cnx.State != ConnectionState.Open)
            {
                cnx.Open();
            }

            try
            {
                cmdProc.Parameters.Clear();
                cmdProc.Parameters.AddWithValue("vIdEmpresa", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vIdUsuario", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vSiglaModulo", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vEstacaoTrabalho", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vURL", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vAuditar", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vIdFuncionalidade", OleDbType.Char);

                cmdProc.Parameters[0].Value = idEmpresa;
                cmdProc.Parameters[1].Value = idUsuario;
                cmdProc.Parameters[2].Value = siglaModulo;
                cmdProc.Parameters[3].Value = estacaoTrabalho;
                cmdProc.Parameters[4].Value = url;
                cmdProc.Parameters[5].Value = auditar;
                cmdProc.Parameters[6].Value = idFuncionalidade;

                cmdProc.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                cmdProc.Dispose();
            }
        }

        /// <summary>
        /// OracleClient counterpart of the first overload, for callers holding an OracleConnection.
        /// It uses the same procedure name, parameter names, parameter order and error handling.
        /// </summary>
        public void SetarParametrosAuditoriaOracle(String idEmpresa,
                                                   String idUsuario,
                                                   String siglaModulo,
                                                   String estacaoTrabalho,
                                                   String url,
                                                   String auditar,
                                                   OracleConnection cnx,
                                                   int idFuncionalidade)
        {
            OracleCommand cmdProc = new OracleCommand();
            {
                cmdProc.CommandType = CommandType.StoredProcedure;
                cmdProc.CommandText = "Auditar";
                cmdProc.Connection = cnx;
            }

            if(cnx.State != ConnectionState.Open)
            {
                cnx.Open();
            }

            try
            {
                cmdProc.Parameters.Clear();
                // Same seven names in the same order as the OleDb versions, so one procedure
                // signature serves both providers.
                cmdProc.Parameters.AddWithValue("vIdEmpresa", OracleType.Char);
                cmdProc.Parameters.AddWithValue("vIdUsuario", OracleType.Char);
                cmdProc.Parameters.AddWithValue("vSiglaModulo", OracleType.Char);
                cmdProc.Parameters.AddWithValue("vEstacaoTrabalho", OracleType.Char);
                cmdProc.Parameters.AddWithValue("vURL", OracleType.Char);
                cmdProc.Parameters.AddWithValue("vAuditar", OracleType.Char);
                cmdProc.Parameters.AddWithValue("vIdFuncionalidade", OracleType.Char);

                cmdProc.Parameters[0].Value = idEmpresa;
                cmdProc.Parameters[1].Value = idUsuario;
                cmdProc.Parameters[2].Value = siglaModulo;
                cmdProc.Parameters[3].Value = estacaoTrabalho;
                cmdProc.Parameters[4].Value = url;
                cmdProc.Parameters[5].Value = auditar;
                cmdProc.Parameters[6].Value = idFuncionalidade;

                cmdProc.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                cmdProc.Dispose();
            }
        }

        /// <summary>
        /// OracleClient write inside the caller's transaction, otherwise built step for step like
        /// the overload above.
        /// </summary>
        public void SetarParametrosAuditoriaOracle(String idEmpresa,
                                                   String idUsuario,
                                                   String siglaModulo,
                                                   String estacaoTrabalho,
                                                   String url,
                                                   String auditar,
                                                   OracleConnection cnx,
                                                   int idFuncionalidade,
                                                   OracleTransaction tran)
        {
            OracleCommand cmdProc = new OracleCommand();
            {
                cmdProc.CommandType = CommandType.StoredProcedure;
                cmdProc.CommandText = "Auditar";
                cmdProc.Connection = cnx;
                // Enlists the command in tran. The audit row becomes permanent only if the caller
                // commits that transaction.
                cmdProc.Transaction = tran;
            }

            if(cnx.State != ConnectionState.Open)
            {
                cnx.Open();
            }

            try
            {
                cmdProc.Parameters.Clear();
                cmdProc.Parameters.AddWithValue("vIdEmpresa", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vIdUsuario", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vSiglaModulo", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vEstacaoTrabalho", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vURL", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vAuditar", OleDbType.Char);
                cmdProc.Parameters.AddWithValue("vIdFuncionalidade", OleDbType.Char);

                cmdProc.Parameters[0].Value = idEmpresa;
                cmdProc.Parameters[1].Value = idUsuario;
                cmdProc.Parameters[2].Value = siglaModulo;
                cmdProc.Parameters[3].Value = estacaoTrabalho;
                cmdProc.Parameters[4].Value = url;
                cmdProc.Parameters[5].Value = auditar;
                cmdProc.Parameters[6].Value = idFuncionalidade;

                cmdProc.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                cmdProc.Dispose();
            }
        }

        /// <summary>
        /// Searches audit rows using up to fourteen optional filters and returns them with joined
        /// names and descriptive columns. Each filter becomes a CamposPesq2 entry that sets the
        /// column, the bind parameter name, the value type, the match mode and the value. How empty
        /// values are handled is decided inside READ.Pesquisar.
        /// </summary>
        public DsAUDITORIA.AUDITORIADataTable GetAuditoria(String idAuditoria, String idEmpresa, String idUsuario, String siglaModulo,
                                                           decimal funcionalidade, DateTime? dataIni, DateTime? dataFim, String tipoAcao,
                                                           String url, String pk1, String pk2, String pk3, String pk4, String pk5, String pk6,
                                                           String descricao)
        {
            try
            {
                using(DsAUDITORIA.AUDITORIADataTable dtAuditoria = new DsAUDITORIA.AUDITORIADataTable())
                {
                    // The capacity of 14 matches entries 0 to 13 filled below. Adding a filter
                    // means raising this count and using the next index.
                    READ.CamposPesq2 cpAuditoria = new READ.CamposPesq2(14);
                    {
                        cpAuditoria.ListaCampos[0].NomeCampo = "A.idAuditoria";
                        cpAuditoria.ListaCampos[0].NomeParametro = "idAuditoria";
                        // Inteiro with Igual gives an exact match on the numeric id, which is
                        // passed in as text.
                        cpAuditoria.ListaCampos[0].TipoCampo = READ.DomTipoCampo.Inteiro;
                        cpAuditoria.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[0].ValorPesquisa = idAuditoria;
                    }

                    {
                        cpAuditoria.ListaCampos[1].NomeCampo = "A.idEmpresa";
                        cpAuditoria.ListaCampos[1].NomeParametro = "idEmpresa";
                        cpAuditoria.ListaCampos[1].TipoCampo = READ.DomTipoCampo.Inteiro;
                        cpAuditoria.ListaCampos[1].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[1].ValorPesquisa = idEmpresa;
                    }

                    {
                        cpAuditoria.ListaCampos[2].NomeCampo = "A.idUsuario";
                        cpAuditoria.ListaCampos[2].NomeParametro = "idUsuario";
                        cpAuditoria.ListaCampos[2].TipoCampo = READ.DomTipoCampo.Inteiro;
                        cpAuditoria.ListaCampos[2].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[2].ValorPesquisa = idUsuario;
                    }

                    {
                        // M.Sigla comes from the joined MODULO table, so the module is filtered by
                        // its code rather than by A.IDMODULO.
                        cpAuditoria.ListaCampos[3].NomeCampo = "M.Sigla";
                        cpAuditoria.ListaCampos[3].NomeParametro = "Sigla";
                        cpAuditoria.ListaCampos[3].TipoCampo = READ.DomTipoCampo.String;
                        cpAuditoria.ListaCampos[3].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[3].ValorPesquisa = siglaModulo;
                    }

                    {
                        cpAuditoria.ListaCampos[4].NomeCampo = "A.idFuncionalidade";
                        cpAuditoria.ListaCampos[4].NomeParametro = "idFuncionalidade";
                        cpAuditoria.ListaCampos[4].TipoCampo = READ.DomTipoCampo.Inteiro;
                        cpAuditoria.ListaCampos[4].TipoPesquisa = READ.DomTipoPesq.Igual;
                        // Unlike the string arguments, funcionalidade is never null and always
                        // produces text, so a value of 0 is sent as "0".
                        cpAuditoria.ListaCampos[4].ValorPesquisa = funcionalidade.ToString();
                    }

                    {
                        cpAuditoria.ListaCampos[5].NomeCampo = "A.tipoAcao";
                        cpAuditoria.ListaCampos[5].NomeParametro = "tipoAcao";
                        cpAuditoria.ListaCampos[5].TipoCampo = READ.DomTipoCampo.String;
                        cpAuditoria.ListaCampos[5].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[5].ValorPesquisa = tipoAcao;
                    }
                    
                    {
                        cpAuditoria.ListaCampos[6].NomeCampo = "A.URL";
                        cpAuditoria.ListaCampos[6].NomeParametro = "URL";
                        cpAuditoria.ListaCampos[6].TipoCampo = READ.DomTipoCampo.String;
                        // Semelhante, used here and for the description, is the partial match
                        // mode; every other entry in this method uses Igual for an exact match.
                        cpAuditoria.ListaCampos[6].TipoPesquisa = READ.DomTipoPesq.Semelhante;
                        cpAuditoria.ListaCampos[6].ValorPesquisa = url;
                    }

                    {
                        // Here each pk takes a single exact value; GetAuditoriaComposta instead
                        // accepts a comma-separated list for each pk.
                        cpAuditoria.ListaCampos[7].NomeCampo = "A.pk1";
                        cpAuditoria.ListaCampos[7].NomeParametro = "pk1";
                        cpAuditoria.ListaCampos[7].TipoCampo = READ.DomTipoCampo.String;
                        cpAuditoria.ListaCampos[7].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[7].ValorPesquisa = pk1;
                    }

                    {
                        cpAuditoria.ListaCampos[8].NomeCampo = "A.pk2";
                        cpAuditoria.ListaCampos[8].NomeParametro = "pk2";
                        cpAuditoria.ListaCampos[8].TipoCampo = READ.DomTipoCampo.String;
                        cpAuditoria.ListaCampos[8].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[8].ValorPesquisa = pk2;
                    }

                    {
                        cpAuditoria.ListaCampos[9].NomeCampo = "A.pk3";
                        cpAuditoria.ListaCampos[9].NomeParametro = "pk3";
                        cpAuditoria.ListaCampos[9].TipoCampo = READ.DomTipoCampo.String;
                        cpAuditoria.ListaCampos[9].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[9].ValorPesquisa = pk3;
                    }

                    {
                        cpAuditoria.ListaCampos[10].NomeCampo = "A.pk4";
                        cpAuditoria.ListaCampos[10].NomeParametro = "pk4";
                        cpAuditoria.ListaCampos[10].TipoCampo = READ.DomTipoCampo.String;
                        cpAuditoria.ListaCampos[10].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[10].ValorPesquisa = pk4;
                    }

                    {
                        cpAuditoria.ListaCampos[11].NomeCampo = "A.pk5";
                        cpAuditoria.ListaCampos[11].NomeParametro = "pk5";
                        cpAuditoria.ListaCampos[11].TipoCampo = READ.DomTipoCampo.String;
                        cpAuditoria.ListaCampos[11].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[11].ValorPesquisa = pk5;
                    }

                    {
                        cpAuditoria.ListaCampos[12].NomeCampo = "A.pk6";
                        cpAuditoria.ListaCampos[12].NomeParametro = "pk6";
                        cpAuditoria.ListaCampos[12].TipoCampo = READ.DomTipoCampo.String;
                        cpAuditoria.ListaCampos[12].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[12].ValorPesquisa = pk6;
                    }

                    {
                        cpAuditoria.ListaCampos[13].NomeCampo = "A.DESCRICAO";
                        cpAuditoria.ListaCampos[13].NomeParametro = "descricao";
                        cpAuditoria.ListaCampos[13].TipoCampo = READ.DomTipoCampo.String;
                        cpAuditoria.ListaCampos[13].TipoPesquisa = READ.DomTipoPesq.Semelhante;
                        cpAuditoria.ListaCampos[13].ValorPesquisa = descricao;
                    }

                    // EMPRESA is LEFT joined, so audit rows without a matching company still
                    // appear, with a null NOMEEMPRESA. The INNER joins drop any row whose user or
                    // module has no match.
                    String strFrom = "AUDITORIA A LEFT JOIN EMPRESA E ON A.IDEMPRESA = E.IDEMPRESA " +
                        "INNER JOIN USUARIO U ON A.IDUSUARIO = U.IDUSUARIO " +
                        "INNER JOIN MODULO M ON A.IDMODULO = M.IDMODULO ";

                    // TIPOACAODESC maps 'I' and 'A' to their labels and every other code,
                    // including null, to 'DELEÇÃO'. DESCFUNCIONALIDADE comes from the database
                    // function GETFUNCIONALIDADE, evaluated for each row with its module and
                    // functionality ids.
                    String strCampos =
                        "A.IDAUDITORIA, A.IDEMPRESA, A.IDUSUARIO, A.IDMODULO, A.IDFUNCIONALIDADE, A.DATAHORA, A.TIPOACAO, A.DESCRICAO, A.ESTACAOTRABALHO, " +
                        "A.URL, A.PK1, A.PK2, A.PK3, A.PK4, A.PK5, A.PK6, E.APELIDO AS NOMEEMPRESA, U.NOMECOMPLETO AS NOMEUSUARIO," +
                        "M.DESCRICAO AS NOMEMODULO," +
                        "CASE WHEN A.TIPOACAO = 'I' THEN 'INCLUSÃO' " +
                        "WHEN A.TIPOACAO = 'A' THEN 'ALTERAÇÃO' ELSE 'DELEÇÃO' END AS TIPOACAODESC, GETFUNCIONALIDADE(A.IDMODULO, A.IDFUNCIONALIDADE) AS DESCFUNCIONALIDADE ";

                    // Groups rows by module, then by functionality, with the newest first within
                    // each group.
                    String strOrder = "A.IDMODULO, A.IDFUNCIONALIDADE, A.DATAHORA DESC";

                    // The null argument is the extra WHERE text, so this search relies on the
                    // CamposPesq2 entries alone.
                    READ.Pesquisar(dtAuditoria, strFrom, cpAuditoria, strCampos, strOrder, null,
                        ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                    return dtAuditoria;
                }
            }
            catch(Exception ex)
            {
                // Same rethrow as the write methods: callers see only a plain Exception with the
                // message.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Variant of GetAuditoria without idAuditoria and descricao. Here each pk argument may
        /// list several values separated by commas, and those lists become IN clauses in the WHERE
        /// text rather than CamposPesq2 entries. The other six filters work as in GetAuditoria.
        /// </summary>
        public DsAUDITORIA.AUDITORIADataTable GetAuditoriaComposta(String idEmpresa, String idUsuario, String siglaModulo,
                                                                   decimal funcionalidade, DateTime? dataIni, DateTime? dataFim,
                                                                   String tipoAcao, String url, String pk1, String pk2, String pk3,
                                                                   String pk4, String pk5, String pk6)
        {
            try
            {
                using(DsAUDITORIA.AUDITORIADataTable dtAuditoria = new DsAUDITORIA.AUDITORIADataTable())
                {
                    // Six entries, indexes 0 to 5; the pk filters are not among them.
                    READ.CamposPesq2 cpAuditoria = new READ.CamposPesq2(6);
                    {
                        cpAuditoria.ListaCampos[0].NomeCampo = "A.idEmpresa";
                        cpAuditoria.ListaCampos[0].NomeParametro = "idEmpresa";
                        cpAuditoria.ListaCampos[0].TipoCampo = READ.DomTipoCampo.Inteiro;
                        cpAuditoria.ListaCampos[0].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[0].ValorPesquisa = idEmpresa;
                    }

                    {
                        cpAuditoria.ListaCampos[1].NomeCampo = "A.idUsuario";
                        cpAuditoria.ListaCampos[1].NomeParametro = "idUsuario";
                        cpAuditoria.ListaCampos[1].TipoCampo = READ.DomTipoCampo.Inteiro;
                        cpAuditoria.ListaCampos[1].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[1].ValorPesquisa = idUsuario;
                    }

                    {
                        cpAuditoria.ListaCampos[2].NomeCampo = "M.Sigla";
                        cpAuditoria.ListaCampos[2].NomeParametro = "Sigla";
                        cpAuditoria.ListaCampos[2].TipoCampo = READ.DomTipoCampo.String;
                        cpAuditoria.ListaCampos[2].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[2].ValorPesquisa = siglaModulo;
                    }

                    {
                        cpAuditoria.ListaCampos[3].NomeCampo = "A.idFuncionalidade";
                        cpAuditoria.ListaCampos[3].NomeParametro = "idFuncionalidade";
                        cpAuditoria.ListaCampos[3].TipoCampo = READ.DomTipoCampo.Inteiro;
                        cpAuditoria.ListaCampos[3].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[3].ValorPesquisa = funcionalidade.ToString();
                    }

                    {
                        cpAuditoria.ListaCampos[4].NomeCampo = "A.tipoAcao";
                        cpAuditoria.ListaCampos[4].NomeParametro = "tipoAcao";
                        cpAuditoria.ListaCampos[4].TipoCampo = READ.DomTipoCampo.String;
                        cpAuditoria.ListaCampos[4].TipoPesquisa = READ.DomTipoPesq.Igual;
                        cpAuditoria.ListaCampos[4].ValorPesquisa = tipoAcao;
                    }

                    {
                        cpAuditoria.ListaCampos[5].NomeCampo = "A.URL";
                        cpAuditoria.ListaCampos[5].NomeParametro = "URL";
                        cpAuditoria.ListaCampos[5].TipoCampo = READ.DomTipoCampo.String;
                        cpAuditoria.ListaCampos[5].TipoPesquisa = READ.DomTipoPesq.Semelhante;
                        cpAuditoria.ListaCampos[5].ValorPesquisa = url;
                    }

                    String strFrom = "AUDITORIA A LEFT JOIN EMPRESA E ON A.IDEMPRESA = E.IDEMPRESA " +
                        "INNER JOIN USUARIO U ON A.IDUSUARIO = U.IDUSUARIO " +
                        "INNER JOIN MODULO M ON A.IDMODULO = M.IDMODULO ";

                    String strCampos =
                        "A.IDAUDITORIA, A.IDEMPRESA, A.IDUSUARIO, A.IDMODULO, A.IDFUNCIONALIDADE, A.DATAHORA, A.TIPOACAO, A.DESCRICAO, A.ESTACAOTRABALHO, " +
                        "A.URL, A.PK1, A.PK2, A.PK3, A.PK4, A.PK5, A.PK6, E.APELIDO AS NOMEEMPRESA, U.NOMECOMPLETO AS NOMEUSUARIO," +
                        "M.DESCRICAO AS NOMEMODULO," +
                        "CASE WHEN A.TIPOACAO = 'I' THEN 'INCLUSÃO' " +
                        "WHEN A.TIPOACAO = 'A' THEN 'ALTERAÇÃO' ELSE 'DELEÇÃO' END AS TIPOACAODESC, GETFUNCIONALIDADE(A.IDMODULO, A.IDFUNCIONALIDADE) AS DESCFUNCIONALIDADE ";

                    // (1=1) is always true, so each pk condition can be appended with a leading
                    // AND whether or not one came before it. With no pk given, the clause stays
                    // (1=1) and filters nothing.
                    String strWhere = "(1=1)";

                    StringBuilder sbWhere = new StringBuilder(strWhere);

                    // A null or empty pk adds no condition. Example: pk1 = "10,'20'" appends " AND
                    // (A.PK1 IN ('10', '20'))" followed by a line break from AppendLine.
                    if(!String.IsNullOrEmpty(pk1))
                    {
                        sbWhere.AppendLine(" AND (A.PK1 IN (" + MontaListaIn(pk1) + "))");
                    }

                    if(!String.IsNullOrEmpty(pk2))
                    {
                        sbWhere.AppendLine(" AND (A.PK2 IN (" + MontaListaIn(pk2) + "))");
                    }

                    if(!String.IsNullOrEmpty(pk3))
                    {
                        sbWhere.AppendLine(" AND (A.PK3 IN (" + MontaListaIn(pk3) + "))");
                    }

                    if(!String.IsNullOrEmpty(pk4))
                    {
                        sbWhere.AppendLine(" AND (A.PK4 IN (" + MontaListaIn(pk4) + "))");
                    }

                    if(!String.IsNullOrEmpty(pk5))
                    {
                        sbWhere.AppendLine(" AND (A.PK5 IN (" + MontaListaIn(pk5) + "))");
                    }

                    if(!String.IsNullOrEmpty(pk6))
                    {
                        sbWhere.AppendLine(" AND (A.PK6 IN (" + MontaListaIn(pk6) + "))");
                    }

                    String strOrder = "A.IDMODULO, A.IDFUNCIONALIDADE, A.DATAHORA DESC";

                    // The built WHERE text goes in alongside the entries. The pk conditions are
                    // joined with AND across columns, so a row must match every pk list given.
                    READ.Pesquisar(dtAuditoria, strFrom, cpAuditoria, strCampos, strOrder, sbWhere.ToString(),
                        ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                    return dtAuditoria;
                }
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Turns a comma-separated string into a SQL list of quoted literals. Each item is trimmed,
        /// one surrounding pair of single quotes is removed if present, any inner quotes are
        /// doubled, and the result is wrapped in quotes. Example: " 7, 'ab' ,o'k" gives "'7', 'ab',
        /// 'o''k'". Empty items are kept, so "1,,2" gives "'1', '', '2'". valores must not be null;
        /// both callers check it first.
        /// </summary>
        private static String MontaListaIn(String valores)
        {
            StringBuilder sbLista = new StringBuilder();

            foreach(String item in valores.Split(','))
            {
                String valor = item.Trim();

                // The length of at least 2 keeps a lone quote from counting as both the opening
                // and the closing quote. A single "'" therefore stays and comes out as "''''".
                if(valor.Length >= 2 && valor.StartsWith("'") && valor.EndsWith("'"))
                {
                    valor = valor.Substring(1, valor.Length - 2);
                }

                // A separator goes before every item except the first.
                if(sbLista.Length > 0)
                {
                    sbLista.Append(", ");
                }

                // Doubling a single quote is how SQL writes a quote inside a literal, so the value
                // ends where the closing quote appended here says it does.
                sbLista.Append("'").Append(valor.Replace("'", "''")).Append("'");
            }

            return sbLista.ToString();
        }

    }
}
