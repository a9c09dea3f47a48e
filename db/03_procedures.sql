-- Funções e procedimentos do banco SECURITY (sintaxe PL/SQL do modo ORACLE do MariaDB).
DELIMITER $$

-- TO_DATE do Oracle: traduz o formato (DD, MM, YYYY, YY, HH24, HH, MI, SS) para STR_TO_DATE.
-- Aceita texto mais curto que o formato (ex.: '15/01/2026 08:30' com 'DD/MM/YYYY HH24:MI:SS'):
-- retira do fim do formato um campo por vez até o texto casar.
CREATE OR REPLACE FUNCTION TO_DATE(texto VARCHAR2, formato VARCHAR2) RETURN DATETIME
AS
    fmt VARCHAR2(100);
    resultado DATETIME;
BEGIN
    IF texto IS NULL THEN
        RETURN NULL;
    END IF;
    fmt := UPPER(COALESCE(formato, 'DD/MM/YYYY HH24:MI:SS'));
    fmt := REPLACE(fmt, 'HH24', '%H');
    fmt := REPLACE(fmt, 'HH', '%H');
    fmt := REPLACE(fmt, 'YYYY', '%Y');
    fmt := REPLACE(fmt, 'YY', '%y');
    fmt := REPLACE(fmt, 'MI', '%i');
    fmt := REPLACE(fmt, 'MM', '%m');
    fmt := REPLACE(fmt, 'DD', '%d');
    fmt := REPLACE(fmt, 'SS', '%s');
    resultado := STR_TO_DATE(TRIM(texto), fmt);
    WHILE resultado IS NULL AND INSTR(fmt, '%') > 0 LOOP
        fmt := REGEXP_REPLACE(fmt, '[^%a-zA-Z]*%[a-zA-Z]$', '');
        IF INSTR(fmt, '%') > 0 THEN
            resultado := STR_TO_DATE(TRIM(texto), fmt);
        END IF;
    END LOOP;
    RETURN resultado;
END;
$$

-- Texto do tipo de objeto do item de acesso (DominioCA.DomTipoObjItemAcesso, '_' como espaço)
CREATE OR REPLACE FUNCTION GETTIPOOBJITEMACESSO(pTipoObj NUMBER) RETURN VARCHAR2
AS
BEGIN
    RETURN CASE pTipoObj
               WHEN 0 THEN 'Item de Menu'
               WHEN 1 THEN 'Página'
               WHEN 2 THEN 'Botão'
               WHEN 3 THEN 'Operação Restrita'
           END;
END;
$$

-- Texto da funcionalidade auditada, conforme o enum DominioCA.DomFuncionalidadeModuloCA ('_' como
-- espaço); só o módulo CA (SIGLA da tabela MODULO) audita aqui.
CREATE OR REPLACE FUNCTION GETFUNCIONALIDADE(pIdModulo NUMBER, pIdFuncionalidade NUMBER) RETURN VARCHAR2
AS
    vSigla VARCHAR2(10);
    f NUMBER;
BEGIN
    SELECT MAX(SIGLA) INTO vSigla FROM MODULO WHERE IDMODULO = pIdModulo;
    f := pIdFuncionalidade;
    IF vSigla = 'CA' THEN
        RETURN CASE f
            WHEN 1 THEN 'Cadastrar Empresa'
            WHEN 2 THEN 'Cadastrar Departamento'
            WHEN 3 THEN 'Cadastrar Modulo'
            WHEN 4 THEN 'Cadastrar Item Acesso'
            WHEN 5 THEN 'Cadastrar Perfil'
            WHEN 6 THEN 'Cadastrar Usuario'
            WHEN 7 THEN 'Cadastrar Permissao Acesso'
            WHEN 8 THEN 'Cadastrar Usuario Perfil'
            WHEN 9 THEN 'Cadastrar Usuario Departamento' END;
    END IF;
    RETURN NULL;
END;
$$

-- Guarda o contexto de auditoria da sessão (conexão) em variáveis de usuário.
-- Chamado pela aplicação como CALL Auditar(?,?,?,?,?,?,?) antes de gravar.
-- Os gatilhos só auditam quando vAuditar = 's' (maiúscula ou minúscula).
CREATE OR REPLACE PROCEDURE Auditar(vIdEmpresa VARCHAR2, vIdUsuario VARCHAR2, vSiglaModulo VARCHAR2,
                                    vEstacaoTrabalho VARCHAR2, vURL VARCHAR2, vAuditar VARCHAR2,
                                    vIdFuncionalidade VARCHAR2)
AS
BEGIN
    SET @AUD_IDEMPRESA = vIdEmpresa,
        @AUD_IDUSUARIO = vIdUsuario,
        @AUD_SIGLAMODULO = vSiglaModulo,
        @AUD_ESTACAOTRABALHO = vEstacaoTrabalho,
        @AUD_URL = vURL,
        @AUD_AUDITAR = vAuditar,
        @AUD_IDFUNCIONALIDADE = vIdFuncionalidade;
END;
$$

-- Grava uma linha de AUDITORIA com o contexto da sessão (usado pelos gatilhos).
-- pTipo: I inclusão, A alteração, E exclusão. Sem contexto (Auditar não chamado) não grava nada.
CREATE OR REPLACE PROCEDURE AUD_REGISTRAR(pTabela VARCHAR2, pTipo VARCHAR2,
                                          pPk1 VARCHAR2, pPk2 VARCHAR2, pPk3 VARCHAR2,
                                          pPk4 VARCHAR2, pPk5 VARCHAR2, pPk6 VARCHAR2,
                                          pDescricao VARCHAR2)
AS
    vIdModulo NUMBER(10);
BEGIN
    IF UPPER(COALESCE(@AUD_AUDITAR, 'N')) = 'S' THEN
        SELECT MAX(IDMODULO) INTO vIdModulo FROM MODULO WHERE SIGLA = @AUD_SIGLAMODULO;
        INSERT INTO AUDITORIA (IDAUDITORIA, IDEMPRESA, IDUSUARIO, IDMODULO, IDFUNCIONALIDADE,
                               DATAHORA, TIPOACAO, DESCRICAO, ESTACAOTRABALHO, URL,
                               PK1, PK2, PK3, PK4, PK5, PK6)
        VALUES (SEQ_AUDITORIA.NEXTVAL,
                NULLIF(TRIM(@AUD_IDEMPRESA), ''),
                NULLIF(TRIM(@AUD_IDUSUARIO), ''),
                vIdModulo,
                NULLIF(TRIM(@AUD_IDFUNCIONALIDADE), ''),
                SYSDATE,
                pTipo,
                SUBSTR(pTabela || ': '
                       || CASE pTipo WHEN 'I' THEN 'inclusão' WHEN 'A' THEN 'alteração' ELSE 'exclusão' END
                       || CASE WHEN pDescricao IS NOT NULL THEN ' - ' || pDescricao END, 1, 500),
                SUBSTR(@AUD_ESTACAOTRABALHO, 1, 100),
                SUBSTR(@AUD_URL, 1, 1000),
                pPk1, pPk2, pPk3, pPk4, pPk5, pPk6);
    END IF;
END;
$$

DELIMITER ;
