// Substituto (stand-in) de System.Data.OleDb / System.Data.OracleClient: bases comuns aos dois provedores
// (conexão, transação, comando, parâmetros). Repassa o trabalho ao MariaDB via MySqlConnector; as classes
// OleDb* e Oracle* são só subclasses finas destas.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using MySqlConnector;

namespace Stubs.Data
{
    public abstract class ConexaoBase : IDisposable
    {
        internal MySqlConnection Mysql;
        private string connectionString = "";

        protected ConexaoBase(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>A string no formato Oracle, como foi dada; a do MySqlConnector é derivada dela no Open.</summary>
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value ?? ""; }
        }

        public ConnectionState State
        {
            get { return Mysql == null ? ConnectionState.Closed : Mysql.State; }
        }

        public void Open()
        {
            if (Mysql == null)
                Mysql = new MySqlConnection(SqlOracle.ConverterConexao(connectionString));
            else
                Mysql.ConnectionString = SqlOracle.ConverterConexao(connectionString);
            Mysql.Open();
        }

        public void Dispose()
        {
            if (Mysql != null) Mysql.Dispose();
            Mysql = null;
        }

        internal MySqlConnection Aberta()
        {
            if (Mysql == null || Mysql.State != ConnectionState.Open)
                throw new InvalidOperationException("A conexão não está aberta.");
            return Mysql;
        }
    }

    public abstract class TransacaoBase : IDisposable
    {
        internal readonly MySqlTransaction Mysql;

        protected TransacaoBase(ConexaoBase conexao)
        {
            Mysql = conexao.Aberta().BeginTransaction();
        }

        public void Commit() { Mysql.Commit(); }
        public void Rollback() { Mysql.Rollback(); }
        public void Dispose() { Mysql.Dispose(); }
    }

    public abstract class ParametroBase
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public abstract class ColecaoParametrosBase<TParametro> : IReadOnlyList<TParametro>
        where TParametro : ParametroBase, new()
    {
        private readonly List<TParametro> itens = new List<TParametro>();

        public int Count { get { return itens.Count; } }
        public TParametro this[int indice] { get { return itens[indice]; } }

        public void Clear() { itens.Clear(); }

        public TParametro AddWithValue(string parameterName, object value)
        {
            var p = new TParametro { ParameterName = parameterName, Value = value };
            itens.Add(p);
            return p;
        }

        public IEnumerator<TParametro> GetEnumerator() { return itens.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return itens.GetEnumerator(); }
    }

    public abstract class ComandoBase<TConexao, TTransacao, TColecao> : IDisposable
        where TConexao : ConexaoBase
        where TTransacao : TransacaoBase
        where TColecao : IReadOnlyList<ParametroBase>, new()
    {
        private readonly TColecao parametros = new TColecao();

        protected ComandoBase(string commandText, TConexao connection, TTransacao transaction)
        {
            CommandText = commandText;
            CommandType = CommandType.Text;
            Connection = connection;
            Transaction = transaction;
        }

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        public TConexao Connection { get; set; }
        public TTransacao Transaction { get; set; }
        public TColecao Parameters { get { return parametros; } }

        public int ExecuteNonQuery()
        {
            using (var cmd = Preparar()) return cmd.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            using (var cmd = Preparar()) return cmd.ExecuteScalar();
        }

        public DbDataReader ExecuteReader()
        {
            return Preparar().ExecuteReader();
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike the OleDb and Oracle command classes, which
        /// release the command; here each ExecuteNonQuery and ExecuteScalar call builds and
        /// disposes its own MySqlCommand.
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// Monta o MySqlCommand: procedimento vira "CALL nome(?,..)"; o SQL é reescrito (SqlOracle);
        /// com marcadores "?" os parâmetros vão por posição (sem nome), senão por nome (@nome).
        /// </summary>
        private MySqlCommand Preparar()
        {
            if (Connection == null)
                throw new InvalidOperationException("Connection não foi definida.");

            string sql = CommandText ?? "";
            if (CommandType == CommandType.StoredProcedure)
                sql = "CALL " + sql.Trim() + "(" + string.Join(",", Enumerable.Repeat("?", parametros.Count)) + ")";

            bool posicional;
            sql = SqlOracle.ConverterSql(sql, out posicional);

            var cmd = new MySqlCommand(sql, Connection.Aberta(), Transaction == null ? null : Transaction.Mysql);
            foreach (ParametroBase p in parametros)
            {
                var mp = new MySqlParameter { Value = p.Value ?? DBNull.Value };
                if (!posicional)
                    mp.ParameterName = "@" + (p.ParameterName ?? "").Trim().TrimStart(':', '@', '?');
                cmd.Parameters.Add(mp);
            }
            return cmd;
        }
    }
}
