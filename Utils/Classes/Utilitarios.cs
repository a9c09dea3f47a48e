/*
 * Writes DataRows to the database without hand-written SQL. Each Gravar overload either copies the
 * page's bound controls into one row or takes a whole DataTable, then wraps the OleDb or Oracle
 * connection in an Executor delegate that GravarLinha uses to build INSERT, UPDATE or DELETE for
 * the table named like the DataTable. The marker string ('?' or ':p') travels with the executor so
 * SQL text and parameter names agree. Columns and primary key come from ObterEstrutura, cached per
 * table name for all requests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Utils.Classes
{
    /// <summary>
    /// Utilitários comuns às páginas e classes: gravação genérica de linhas, listas, mensagens.
    /// </summary>
    public static partial class Utilitarios
    {
        #region Listas
        /// <summary>Monta os itens de uma lista, com uma entrada em branco à frente.</summary>
        public static ListItem[] MontaListaDropDown(DataTable tabela, string campoValor, string campoTexto)
        {
            // The blank item comes first so nothing is chosen by default; a Required
            // DropDownListUtils left on it yields "" and ValidaPreenchimento reports it as
            // missing. An empty table gives only this item.
            List<ListItem> itens = new List<ListItem>();
            itens.Add(new ListItem(string.Empty, string.Empty));
            foreach (DataRow linha in tabela.Rows)
                itens.Add(new ListItem(Convert.ToString(linha[campoTexto]), Convert.ToString(linha[campoValor])));
            return itens.ToArray();
        }
        #endregion

        #region Gravar
        /// <summary>Executa um comando no provedor da conexão (OleDb usa '?', Oracle usa ':pN').</summary>
        private delegate object Executor(string sql, object[] valores, int modo);
        /// <summary>
        /// Executar returns the affected row count for Comando and the first value for Escalar; any
        /// other mode (Leitura) loads the reader into a DataTable.
        /// </summary>
        private const int Comando = 0, Escalar = 1, Leitura = 2;

        /// <summary>
        /// Database column names in ordinal order, upper-cased, and the subset whose COLUMN_KEY is
        /// PRI, in the same order.
        /// </summary>
        private class Estrutura
        {
            public List<string> Colunas = new List<string>();
            public List<string> Chaves = new List<string>();
        }

        /// <summary>
        /// Static and keyed by table name ignoring case, so it lasts for the life of the process
        /// and a schema change after a table's first write is not seen.
        /// </summary>
        private static readonly Dictionary<string, Estrutura> _estruturas = new Dictionary<string, Estrutura>(StringComparer.OrdinalIgnoreCase);

        public static string Gravar(Control pagina, DataRow linha, AcoesPagina acao, OleDbConnection cnx, OleDbTransaction tran)
        {
            // PreencherLinha copies the bound controls into the row first (empty becomes DBNull
            // where allowed) but does not validate; with a null page the row is written as it is.
            PreencherLinha(pagina, linha);
            return GravarLinha(linha, acao, ExecutorOleDb(cnx, tran), "?");
        }

        public static string Gravar(Control pagina, DataRow linha, AcoesPagina acao, OracleConnection cnx, OracleTransaction tran)
        {
            PreencherLinha(pagina, linha);
            return GravarLinha(linha, acao, ExecutorOracle(cnx, tran), ":p");
        }

        /// <summary>Grava numa conexão própria (sem transação externa).</summary>
        public static string Gravar(Control pagina, DataRow linha, AcoesPagina acao, string connectionString)
        {
            using (OracleConnection cnx = new OracleConnection(connectionString))
            {
                // Without a transaction, the sequence query and the write run as separate
                // commands; the using block closes the connection after GravarLinha returns.
                cnx.Open();
                PreencherLinha(pagina, linha);
                return GravarLinha(linha, acao, ExecutorOracle(cnx, null), ":p");
            }
        }

        public static void Gravar(DataTable tabela, OleDbConnection cnx, OleDbTransaction tran)
        {
            Gravar(tabela, cnx, tran, false);
        }

        /// <summary>Aplica o RowState de cada linha; com aceitarAlteracoes, confirma a tabela ao fim.</summary>
        public static void Gravar(DataTable tabela, OleDbConnection cnx, OleDbTransaction tran, bool aceitarAlteracoes)
        {
            // Without AcceptChanges the rows keep their Added, Modified and Deleted states, so
            // writing the table again repeats every statement; the Oracle overload never accepts.
            GravarTabela(tabela, ExecutorOleDb(cnx, tran), "?");
            if (aceitarAlteracoes)
                tabela.AcceptChanges();
        }

        public static void Gravar(DataTable tabela, OracleConnection cnx, OracleTransaction tran)
        {
            GravarTabela(tabela, ExecutorOracle(cnx, tran), ":p");
        }

        private static Executor ExecutorOleDb(OleDbConnection cnx, OleDbTransaction tran)
        {
            return delegate (string sql, object[] valores, int modo)
            {
                using (OleDbCommand cmd = new OleDbCommand(sql, cnx, tran))
                {
                    // OleDb binds by position, so values go in the order their '?' markers appear
                    // in the SQL; null becomes DBNull.
                    foreach (object valor in valores)
                        cmd.Parameters.AddWithValue("?", valor ?? DBNull.Value);
                    return Executar(cmd.ExecuteNonQuery, cmd.ExecuteScalar, cmd.ExecuteReader, modo);
                }
            };
        }

        private static Executor ExecutorOracle(OracleConnection cnx, OracleTransaction tran)
        {
            return delegate (string sql, object[] valores, int modo)
            {
                using (OracleCommand cmd = new OracleCommand(sql, cnx, tran))
                {
                    for (int i = 0; i < valores.Length; i++)
                        cmd.Parameters.AddWithValue("p" + i, valores[i] ?? DBNull.Value);
                    return Executar(cmd.ExecuteNonQuery, cmd.ExecuteScalar, cmd.ExecuteReader, modo);
                }
            };
        }

        private static object Executar(Func<int> comando, Func<object> escalar, Func<IDataReader> leitura, int modo)
        {
            if (modo == Comando)
                return comando();
            if (modo == Escalar)
                return escalar();
            DataTable tabela = new DataTable();
            using (IDataReader leitor = leitura())
                tabela.Load(leitor);
            return tabela;
        }

        private static void GravarTabela(DataTable tabela, Executor executar, string marcador)
        {
            // Exclusões primeiro: uma chave removida e incluída de novo não colide.
            foreach (DataRow linha in tabela.Select("", "", DataViewRowState.Deleted))
                GravarLinha(linha, AcoesPagina.Excluir, executar, marcador);
            foreach (DataRow linha in tabela.Select("", "", DataViewRowState.Added))
                GravarLinha(linha, AcoesPagina.Incluir, executar, marcador);
            foreach (DataRow linha in tabela.Select("", "", DataViewRowState.ModifiedCurrent))
                GravarLinha(linha, AcoesPagina.Alterar, executar, marcador);
        }

        /// <summary>
        /// Insere, altera ou exclui a linha na tabela de mesmo nome da DataTable, escrevendo só as
        /// colunas que existem no banco. Retorna a chave da linha como texto.
        /// </summary>
        private static string GravarLinha(DataRow linha, AcoesPagina acao, Executor executar, string marcador)
        {
            string tabela = linha.Table.TableName;
            Estrutura estrutura = ObterEstrutura(tabela, executar, marcador);
            // A deleted row keeps only its Original version, and reading its default version
            // throws, so deletions read Original.
            DataRowVersion versao = linha.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Default;
            List<object> valores = new List<object>();
            Func<string, object> valor = coluna => linha.Table.Columns.Contains(coluna) ? linha[coluna, versao] : DBNull.Value;
            // Cada chamada acrescenta o valor e devolve o seu marcador ('?' ou ':pN').
            Func<object, string> parametro = v => { valores.Add(v); return Marcador(marcador, valores.Count - 1); };
            // The WHERE uses the key's Original value when there is one, so an UPDATE that changes
            // the key still finds the stored row; an Added row has no Original and uses its
            // current value.
            Func<string> filtroChave = () => string.Join(" AND ", estrutura.Chaves.Select(c => c + " = " +
                parametro(linha.HasVersion(DataRowVersion.Original) ? linha[c, DataRowVersion.Original] : linha[c])).ToArray());
            List<string> colunas = estrutura.Colunas.Where(c => linha.Table.Columns.Contains(c)).ToList();

            switch (acao)
            {
                case AcoesPagina.Incluir:
                    // A single-column key that ChaveVazia finds empty is taken from the SEQ_
                    // sequence of the table and stored in the row before the INSERT, so the return
                    // value carries it. Example: CLIENTE with key 0 runs SELECT
                    // SEQ_CLIENTE.NEXTVAL FROM DUAL. Composite keys are never generated.
                    if (estrutura.Chaves.Count == 1 && ChaveVazia(valor(estrutura.Chaves[0])))
                        linha[estrutura.Chaves[0]] = Convert.ToDecimal(executar("SELECT SEQ_" + tabela + ".NEXTVAL FROM DUAL", new object[0], Escalar));
                    string marcas = string.Join(", ", colunas.Select(c => parametro(valor(c))).ToArray());
                    executar("INSERT INTO " + tabela + " (" + string.Join(", ", colunas.ToArray()) + ") VALUES (" + marcas + ")",
                             valores.ToArray(), Comando);
                    break;
                case AcoesPagina.Alterar:
                    string sets = string.Join(", ", colunas.Where(c => !estrutura.Chaves.Contains(c)).Select(c => c + " = " + parametro(valor(c))).ToArray());
                    // filtroChave() runs before valores.ToArray(), because arguments are evaluated
                    // left to right, so the key values follow the SET values just as their markers
                    // do. Example with NOME, FONE and key ID on Oracle: SET NOME = :p0, FONE = :p1
                    // WHERE ID = :p2.
                    executar("UPDATE " + tabela + " SET " + sets + " WHERE " + filtroChave(), valores.ToArray(), Comando);
                    break;
                case AcoesPagina.Excluir:
                    executar("DELETE FROM " + tabela + " WHERE " + filtroChave(), valores.ToArray(), Comando);
                    break;
                // Any other action, such as Nenhum, writes nothing and throws.
                default:
                    throw new Exception("Ação " + acao + " não permite gravação.");
            }
            // Returns the first key column as text (after Incluir, the generated value); a table
            // without a primary key gives an empty string.
            return estrutura.Chaves.Count > 0 ? Convert.ToString(valor(estrutura.Chaves[0])) : string.Empty;
        }

        /// <summary>O marcador do parâmetro de índice dado: '?' (OleDb, posicional) ou ':pN' (Oracle).</summary>
        private static string Marcador(string marcador, int indice)
        {
            // OleDb markers are all '?', bound by order; Oracle markers carry the index, so index
            // 2 gives ':p2', matching the parameter name p2 that ExecutorOracle adds.
            return marcador == "?" ? "?" : marcador + indice;
        }

        private static bool ChaveVazia(object chave)
        {
            decimal numero;
            // Empty means null, DBNull, blank text, or a number of zero or less: '0' and '-5' are
            // empty, while non-numeric text like 'A1' is not.
            return chave == null || chave == DBNull.Value || chave.ToString().Trim() == string.Empty ||
                   (decimal.TryParse(chave.ToString(), out numero) && numero <= 0);
        }

        /// <summary>Colunas e chave primária da tabela no banco, lidas uma vez.</summary>
        private static Estrutura ObterEstrutura(string tabela, Executor executar, string marcador)
        {
            // The lock is held during the schema query, so concurrent first writes wait and each
            // table is queried once.
            lock (_estruturas)
            {
                Estrutura estrutura;
                if (_estruturas.TryGetValue(tabela, out estrutura))
                    return estrutura;
                estrutura = new Estrutura();
                // The query uses MySQL-style INFORMATION_SCHEMA with DATABASE() and compares the
                // name upper-cased on both sides; its only parameter takes marker index 0.
                DataTable colunas = (DataTable)executar(
                    "SELECT COLUMN_NAME, COLUMN_KEY FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND UPPER(TABLE_NAME) = UPPER(" +
                    Marcador(marcador, 0) + ") ORDER BY ORDINAL_POSITION", new object[] { tabela }, Leitura);
                foreach (DataRow coluna in colunas.Rows)
                {
                    estrutura.Colunas.Add(coluna[0].ToString().ToUpper());
                    if (coluna[1].ToString() == "PRI")
                        estrutura.Chaves.Add(coluna[0].ToString().ToUpper());
                }
                // The exception is thrown before caching, so a later call queries again.
                if (estrutura.Colunas.Count == 0)
                    throw new Exception("Tabela " + tabela + " não encontrada no banco.");
                _estruturas[tabela] = estrutura;
                return estrutura;
            }
        }
        #endregion
    }
}
