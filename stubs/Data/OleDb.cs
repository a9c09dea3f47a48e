// Substituto (stand-in) de System.Data.OleDb: só os membros que o projeto chama; repassa o trabalho ao
// MariaDB via MySqlConnector (lógica comum em Stubs.Data, Base.cs e SqlOracle.cs).
using Stubs.Data;

namespace System.Data.OleDb
{
    public enum OleDbType
    {
        Char = 129,
    }

    public sealed class OleDbConnection : ConexaoBase
    {
        public OleDbConnection(string connectionString) : base(connectionString) { }

        public OleDbTransaction BeginTransaction() { return new OleDbTransaction(this); }
    }

    public sealed class OleDbTransaction : TransacaoBase
    {
        internal OleDbTransaction(OleDbConnection connection) : base(connection) { }
    }

    public sealed class OleDbParameter : ParametroBase { }

    public sealed class OleDbParameterCollection : ColecaoParametrosBase<OleDbParameter> { }

    public sealed class OleDbCommand : ComandoBase<OleDbConnection, OleDbTransaction, OleDbParameterCollection>
    {
        public OleDbCommand() : base(null, null, null) { }
        public OleDbCommand(string cmdText, OleDbConnection connection) : base(cmdText, connection, null) { }
        public OleDbCommand(string cmdText, OleDbConnection connection, OleDbTransaction transaction)
            : base(cmdText, connection, transaction) { }
    }
}
