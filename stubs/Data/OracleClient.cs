// Substituto (stand-in) de System.Data.OracleClient: só os membros que o projeto chama; repassa o trabalho
// ao MariaDB via MySqlConnector (lógica comum em Stubs.Data, Base.cs e SqlOracle.cs).
using Stubs.Data;

namespace System.Data.OracleClient
{
    public enum OracleType
    {
        Char = 3,
    }

    public sealed class OracleConnection : ConexaoBase
    {
        public OracleConnection(string connectionString) : base(connectionString) { }

        public OracleTransaction BeginTransaction() { return new OracleTransaction(this); }
    }

    public sealed class OracleTransaction : TransacaoBase
    {
        internal OracleTransaction(OracleConnection connection) : base(connection) { }
    }

    public sealed class OracleParameter : ParametroBase { }

    public sealed class OracleParameterCollection : ColecaoParametrosBase<OracleParameter> { }

    public sealed class OracleCommand : ComandoBase<OracleConnection, OracleTransaction, OracleParameterCollection>
    {
        public OracleCommand() : base(null, null, null) { }
        public OracleCommand(string cmdText, OracleConnection connection, OracleTransaction transaction)
            : base(cmdText, connection, transaction) { }
    }
}
