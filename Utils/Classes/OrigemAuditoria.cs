namespace Utils.Classes
{
    /// <summary>
    /// Origem da alteração auditada, passada a Auditar como funcionalidade (ASPNet coincide com
    /// Cadastrar_Departamento, funcionalidade de quem a usa).
    /// </summary>
    public enum OrigemAuditoria
    {
        ASPNet = 2
    }
}
