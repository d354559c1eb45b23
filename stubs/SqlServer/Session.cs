// Stands in for a SQL Server session: runs batches, RPCs and stored procedures against SQLite, one file per
// database, and answers the catalog views (sysobjects, master..sysdatabases, information_schema.parameters).
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServer;

/// <summary>The data folder: one SQLite file per database.</summary>
sealed class Databases
{
    readonly string _folder;

    public Databases(string folder)
    {
        _folder = folder;
        Directory.CreateDirectory(folder);
        if (Find("master") == null) Create("master");
    }

    public List<string> Names() => Directory.GetFiles(_folder, "*.db").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n.Equals("master", StringComparison.OrdinalIgnoreCase) ? "" : n).ToList();

    public string Find(string name) => Names().FirstOrDefault(n => n.Equals(name, StringComparison.OrdinalIgnoreCase));

    public string PathOf(string name) => Path.Combine(_folder, name + ".db");

    public void Create(string name)
    {
        lock (this)
        {
            if (Find(name) != null) throw new SqlError(1801, $"Database '{name}' already exists. Choose a different database name.");
            using var c = new SqliteConnection("Data Source=" + PathOf(name));
            c.Open();
            using var cmd = c.CreateCommand();
            cmd.CommandText = "PRAGMA journal_mode=WAL";
            cmd.ExecuteNonQuery();
        }
    }
}

enum ColType { Int, BigInt, SmallInt, TinyInt, Bit, Float, Text, Date, Binary }

sealed class ResultSet
{
    public List<string> Names = new List<string>();
    public List<ColType> Types = new List<ColType>();
    public List<bool> Long = new List<bool>();
    public List<object[]> Rows = new List<object[]>();
}

sealed record Arg(string Name, object Value, bool IsDefault);

sealed record ProcParam(string Name, string Type, string Default);

/// <summary>Where a statement runs: its reply, its variables, and whether it is inside a procedure.</summary>
sealed class Ctx
{
    public Tokens O;
    public bool InProc;
    public string Proc;
    public int? Return;
    public Dictionary<string, object> Vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    public int DoneToken => InProc ? 0xFF : 0xFD;
}

sealed class Session : IDisposable
{
    const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
    readonly Databases _dbs;
    readonly int _spid;
    readonly string _user;
    SqliteConnection _conn;
    string _loginDatabase;
    int _tranCount;
    bool _noCount;
    public string Database;
    public int PacketSize = 4096;

    public Session(Databases dbs, int spid, string user)
    {
        _dbs = dbs;
        _spid = spid;
        _user = user;
    }

    public void Dispose() => _conn?.Dispose();

    public void Open(string database, Tokens o)
    {
        Use(database, o);
        _loginDatabase = Database;
    }

    /// <summary>The pooled connection's reset: back to the login database, no open transaction.</summary>
    public void Reset()
    {
        // Only the transaction, NOCOUNT and database are reset here; SQL Server's connection reset
        // also drops temporary tables and restores the other SET options.
        if (_tranCount > 0) Rollback();
        _noCount = false;
        if (!Database.Equals(_loginDatabase, StringComparison.OrdinalIgnoreCase)) Connect(_loginDatabase);
    }

    void Use(string name, Tokens o)
    {
        var found = _dbs.Find(name) ?? throw new SqlError(911, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");
        var old = Database ?? "master";
        Connect(found);
        o.EnvChange(1, found, old);
        o.Message(false, 5701, 0, $"Changed database context to '{found}'.", null);
    }

    void Connect(string name)
    {
        var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = _dbs.PathOf(name), Mode = SqliteOpenMode.ReadWrite, Pooling = false }.ToString());
        c.Open();
        c.CreateFunction("db_name", () => Database);
        c.CreateFunction("sysvar", (string v) => SysVar(v));
        c.CreateFunction("serverproperty", (string v) => ServerProperty(v));
        c.CreateFunction("object_id", (string n) => ObjectId(c, n));
        c.CreateFunction("len", (string v) => v?.TrimEnd(' ').Length);
        c.CreateFunction("user_name", () => _user);
        c.CreateFunction("suser_sname", () => _user);
        // sysobjects here lists only user tables, views and kept procedures, with ids built from
        // SQLite rowids, while SQL Server's also lists system tables, constraints and other
        // objects.
        Run(c, @"CREATE TABLE IF NOT EXISTS __procedures(name nvarchar(128) PRIMARY KEY COLLATE NOCASE, definition ntext, created datetime);
CREATE TABLE IF NOT EXISTS __parameters(specific_name nvarchar(128) COLLATE NOCASE, ordinal_position int, parameter_name nvarchar(128) COLLATE NOCASE,
  data_type nvarchar(128) COLLATE NOCASE, character_maximum_length int, default_value nvarchar(4000));
CREATE TEMP VIEW sysobjects AS
  SELECT name COLLATE NOCASE AS name, rowid AS id, 'U' COLLATE NOCASE AS xtype, 'U' COLLATE NOCASE AS type FROM main.sqlite_master
    WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_%' ESCAPE '!'
  UNION ALL SELECT name, rowid + 1000000, 'V', 'V' FROM main.sqlite_master WHERE type = 'view'
  UNION ALL SELECT name, rowid + 2000000, 'P', 'P' FROM main.__procedures;
CREATE TEMP VIEW information_schema_parameters AS
  SELECT db_name() AS SPECIFIC_CATALOG, 'dbo' AS SPECIFIC_SCHEMA, specific_name AS SPECIFIC_NAME, ordinal_position AS ORDINAL_POSITION,
    'IN' AS PARAMETER_MODE, 'NO' AS IS_RESULT, parameter_name AS PARAMETER_NAME, data_type AS DATA_TYPE,
    character_maximum_length AS CHARACTER_MAXIMUM_LENGTH FROM main.__parameters;
CREATE TEMP TABLE sysdatabases(name nvarchar(128) COLLATE NOCASE, dbid smallint, crdate datetime, cmptlevel tinyint, filename nvarchar(260));");
        _conn?.Dispose();
        _conn = c;
        Database = name;
    }

    /// <summary>OBJECT_ID: the id of a table, view or kept procedure of this database (or of the temp catalog), else NULL.</summary>
    static object ObjectId(SqliteConnection c, string name)
    {
        if (name == null) return null;
        int i = 0;
        name = TSql.ReadName(TSql.Lex(name), ref i);
        using var cmd = c.CreateCommand();
        cmd.CommandText = "SELECT id FROM sysobjects WHERE name = @n UNION ALL SELECT rowid + 3000000 FROM temp.sqlite_master WHERE name = @n";
        cmd.Parameters.AddWithValue("@n", name);
        return cmd.ExecuteScalar();
    }

    static void Run(SqliteConnection c, string sql, params (string, object)[] ps)
    {
        using var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (n, v) in ps) cmd.Parameters.AddWithValue(n, v ?? DBNull.Value);
        cmd.ExecuteNonQuery();
    }

    object SysVar(string name) => name switch
    {
        "VERSION" => "Microsoft SQL Server 2012 - 11.0.2100.60 (X64) \n\tSQL Server stand-in on SQLite " + _conn.ServerVersion,
        "SPID" => _spid,
        "SERVERNAME" => Environment.MachineName,
        "TRANCOUNT" => _tranCount,
        "LANGUAGE" => "us_english",
        "ERROR" => 0,
        _ => null,
    };

    static object ServerProperty(string name) => name?.ToLowerInvariant() switch
    {
        "productversion" => "11.0.2100.60",
        "productlevel" => "RTM",
        "edition" => "Developer Edition (64-bit)",
        "engineedition" => 3,
        "servername" or "machinename" => Environment.MachineName,
        "collation" => "SQL_Latin1_General_CP1_CI_AS",
        _ => null,
    };

    public void Begin()
    {
        if (_tranCount++ == 0) Run(_conn, "BEGIN");
    }

    public void Commit()
    {
        if (_tranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (--_tranCount == 0) Run(_conn, "COMMIT");
    }

    public void Rollback()
    {
        if (_tranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        _tranCount = 0;
        Run(_conn, "ROLLBACK");
    }

    /// <summary>A SQL batch: each statement's results and DONE, then the final DONE; an error ends the batch.</summary>
    public void RunBatch(string sql, Tokens o)
    {
        var ctx = new Ctx { O = o };
        int status = 0;
        try
        {
            bool first = true;
            foreach (var s in TSql.Parse(sql))
            {
                if (!Run(s, ctx, first)) break;
                first = false;
            }
        }
        catch (Exception ex)
        {
            // Any error ends the whole batch, while SQL Server ends only the failing statement for
            // many errors, such as a key or NOT NULL violation, and goes on with the next one.
            ReportError(ex, o);
            status = 2;
        }
        o.Done(0xFD, status, 0, 0);
    }

    /// <summary>Logs the failure and sends it as SQL Server's ERROR token.</summary>
    void ReportError(Exception ex, Tokens o)
    {
        var e = ToSqlError(ex);
        Console.WriteLine($"[{_spid}] error {e.Number}: {e.Message}");
        // Every error goes out with severity 16, while SQL Server gives some errors, such as 102
        // and 137, severity 15.
        o.Message(true, e.Number, 16, e.Message, e.Proc);
    }

    /// <summary>An RPC: sp_executesql with its parameters, or a kept procedure by name.</summary>
    public void Rpc(string name, List<Arg> args, Tokens o)
    {
        int status = 0;
        try
        {
            int i = 0;
            name = TSql.ReadName(TSql.Lex(name), ref i);
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) o.ReturnStatus(ExecuteSql(args, o));
            else o.ReturnStatus(CallProc(name, args, o));
        }
        catch (Exception ex)
        {
            ReportError(ex, o);
            status = 2;
        }
        o.Done(0xFE, status, 0, 0);
    }

    int ExecuteSql(List<Arg> args, Tokens o)
    {
        if (args.Count == 0 || args[0].Value is not string sql) throw new SqlError(214, "Procedure expects parameter '@statement' of type 'ntext/nchar/nvarchar'.");
        var ctx = new Ctx { O = o, InProc = true };
        // The second argument, the parameter declarations, is skipped, so values keep the types
        // the client sent instead of being converted to the declared types as SQL Server does.
        foreach (var a in args.Skip(2)) ctx.Vars[a.Name ?? ""] = a.Value;
        bool first = true;
        foreach (var s in TSql.Parse(sql))
        {
            if (!Run(s, ctx, first)) break;
            first = false;
        }
        return ctx.Return ?? 0;
    }

    /// <summary>Runs one statement; false after RETURN.</summary>
    bool Run(Stmt s, Ctx c, bool firstInBatch = false)
    {
        if (s.Block != null)
        {
            foreach (var x in s.Block)
                if (!Run(x, c)) return false;
            return true;
        }
        if (s.Cond != null)
        {
            var cond = new List<Tok> { W("CASE"), W("WHEN") };
            cond.AddRange(s.Cond);
            cond.AddRange(new[] { W("THEN"), W("1"), W("ELSE"), W("0"), W("END") });
            var branch = Convert.ToInt64(Scalar(cond, c)) == 1 ? s.Then : s.Else;
            return branch == null || Run(branch, c);
        }
        var t = s.T;
        int i;
        switch (t[0].Kind == K.Word ? t[0].Text.ToUpperInvariant() : "")
        {
            case "USE":
                i = 1;
                Use(TSql.ReadName(t, ref i), c.O);
                return true;
            case "CREATE" when t.Count > 2 && t[1].Is("DATABASE"):
                i = 2;
                _dbs.Create(TSql.ReadName(t, ref i));
                return true;
            case "CREATE" or "ALTER" when t[1].Is("PROC") || t[1].Is("PROCEDURE"):
                SaveProc(s, t[0].Is("ALTER"));
                return true;
            case "DROP" when t[1].Is("PROC") || t[1].Is("PROCEDURE"):
                i = 2;
                var name = TSql.ReadName(t, ref i);
                if (Proc(name) == null) throw new SqlError(3701, $"Cannot drop the procedure '{name}', because it does not exist or you do not have permission.");
                Run(_conn, "DELETE FROM __procedures WHERE name = @n; DELETE FROM __parameters WHERE specific_name = @n", ("@n", name));
                return true;
            case "EXEC" or "EXECUTE":
                Call(t.GetRange(1, t.Count - 1), c);
                return true;
            case "DECLARE":
                Declare(t, c);
                return true;
            case "SET":
                // Assigning to an undeclared variable succeeds here, where SQL Server raises error
                // 137, and SET options other than NOCOUNT, such as XACT_ABORT, are accepted but
                // have no effect.
                if (t.Count > 3 && t[1].Kind == K.Var && t[2].IsSym("=")) c.Vars[t[1].Text] = Scalar(t.GetRange(3, t.Count - 3), c);
                else if (t.Count > 2 && t[1].Is("NOCOUNT")) _noCount = t[2].Is("ON");
                return true;
            case "BEGIN":
                Begin();
                return true;
            case "COMMIT":
                Commit();
                return true;
            case "ROLLBACK":
                Rollback();
                return true;
            case "RETURN":
                if (t.Count > 1) c.Return = Convert.ToInt32(Scalar(t.GetRange(1, t.Count - 1), c));
                return false;
            case "PRINT":
                c.O.Message(false, 0, 0, Convert.ToString(Scalar(t.GetRange(1, t.Count - 1), c), CultureInfo.InvariantCulture), c.Proc);
                return true;
            case "SELECT" when t.Count > 2 && t[1].Kind == K.Var && t[2].IsSym("="):
                SelectAssign(t, c);
                return true;
        }
        if (firstInBatch && (t[0].Kind == K.Quoted || (t[0].Kind == K.Word && !SqlWords.Contains(t[0].Text))))
        {
            Call(t, c);
            return true;
        }
        Sql(t, c);
        return true;
    }

    static readonly HashSet<string> SqlWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "WITH", "TRUNCATE", "VALUES" };

    static Tok W(string text) => new Tok { Kind = K.Word, Text = text };

    void Sql(List<Tok> t, Ctx c)
    {
        var vars = new List<string>();
        var sql = TSql.Translate(t, vars);
        var rs = Query(sql, vars, c, out int changed);
        int count = _noCount ? 0 : 0x10;
        if (rs != null)
        {
            c.O.Result(rs);
            c.O.Done(c.DoneToken, 1 | count, 0xC1, rs.Rows.Count);
            return;
        }
        int cmd = t[0].Is("INSERT") ? 0xC3 : t[0].Is("DELETE") ? 0xC4 : t[0].Is("UPDATE") ? 0xC5 : 0;
        c.O.Done(c.DoneToken, 1 | (cmd != 0 ? count : 0), cmd, Math.Max(changed, 0));
    }

    void FillSysDatabases()
    {
        Run(_conn, "DELETE FROM temp.sysdatabases");
        // Database ids count up from 1 in Names order, so master is 1 as in SQL Server, but no
        // tempdb, model or msdb rows appear and user databases begin at 2.
        int id = 0;
        foreach (var n in _dbs.Names())
            Run(_conn, "INSERT INTO temp.sysdatabases VALUES (@n, @id, @d, 110, @f)",
                ("@n", n), ("@id", ++id), ("@d", File.GetCreationTime(_dbs.PathOf(n)).ToString(DateFormat)), ("@f", _dbs.PathOf(n)));
    }

    object Scalar(List<Tok> expr, Ctx c)
    {
        var vars = new List<string>();
        var rs = Query("SELECT " + TSql.Translate(expr, vars), vars, c, out _);
        return rs.Rows.Count == 0 ? null : rs.Rows[0][0];
    }

    /// <summary>SELECT @a = x, @b = y FROM ...: the last row's values go to the variables.</summary>
    void SelectAssign(List<Tok> t, Ctx c)
    {
        var names = new List<string>();
        var q = new List<Tok> { t[0] };
        int depth = 0;
        bool itemStart = true, inList = true;
        for (int i = 1; i < t.Count; i++)
        {
            if (inList && depth == 0 && itemStart && t[i].Kind == K.Var && i + 1 < t.Count && t[i + 1].IsSym("="))
            {
                names.Add(t[i].Text);
                i++;
                itemStart = false;
                continue;
            }
            if (t[i].IsSym("(")) depth++;
            if (t[i].IsSym(")")) depth--;
            if (depth == 0 && (t[i].Is("FROM") || t[i].Is("WHERE"))) inList = false;
            itemStart = depth == 0 && t[i].IsSym(",");
            q.Add(t[i]);
        }
        var vars = new List<string>();
        var rs = Query(TSql.Translate(q, vars), vars, c, out _);
        if (rs.Rows.Count > 0)
            for (int i = 0; i < names.Count; i++) c.Vars[names[i]] = rs.Rows[^1][i];
        c.O.Done(c.DoneToken, 1 | (_noCount ? 0 : 0x10), 0xC1, rs.Rows.Count);
    }

    void Declare(List<Tok> t, Ctx c)
    {
        for (int i = 1; i < t.Count; i++)
        {
            if (t[i].Kind != K.Var) throw TSql.Syntax(t, i);
            string name = t[i++].Text;
            if (i < t.Count && t[i].Is("AS")) i++;
            if (i >= t.Count) throw TSql.Syntax(t, i);
            string type = t[i].Text;
            int depth = 0;
            for (; i < t.Count && !(depth == 0 && (t[i].IsSym("=") || t[i].IsSym(","))); i++)
            {
                if (t[i].IsSym("(")) depth++;
                if (t[i].IsSym(")")) depth--;
            }
            object value = null;
            if (i < t.Count && t[i].IsSym("="))
            {
                int start = ++i;
                for (depth = 0; i < t.Count && !(depth == 0 && t[i].IsSym(",")); i++)
                {
                    if (t[i].IsSym("(")) depth++;
                    if (t[i].IsSym(")")) depth--;
                }
                value = ConvertTo(Scalar(t.GetRange(start, i - start), c), type);
            }
            // Only the initial value is converted; the declared type is not kept, so a later SET
            // or SELECT assignment stores its value unconverted, unlike SQL Server.
            c.Vars[name] = value;
        }
    }

    /// <summary>EXEC [@rc =] name args: positional or @name = value, values literal or variables.</summary>
    void Call(List<Tok> t, Ctx c)
    {
        int i = 0;
        string rcVar = null;
        if (t.Count > 1 && t[0].Kind == K.Var && t[1].IsSym("=")) { rcVar = t[0].Text; i = 2; }
        string name = TSql.ReadName(t, ref i);
        var args = new List<Arg>();
        while (i < t.Count)
        {
            string pn = null;
            if (t[i].Kind == K.Var && i + 1 < t.Count && t[i + 1].IsSym("=")) { pn = t[i].Text; i += 2; }
            if (i >= t.Count) throw TSql.Syntax(t, i);
            bool isDefault = t[i].Is("DEFAULT");
            var v = isDefault ? null : Literal(t, ref i, c);
            if (isDefault) i++;
            // OUTPUT is accepted, but no value is ever passed back into the caller's variable,
            // unlike SQL Server, which returns output parameters.
            if (i < t.Count && (t[i].Is("OUTPUT") || t[i].Is("OUT"))) i++;
            args.Add(new Arg(pn, v, isDefault));
            if (i < t.Count && !t[i].IsSym(",")) throw TSql.Syntax(t, i);
            i++;
        }
        int rc = name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) ? ExecuteSql(args, c.O) : CallProc(name, args, c.O);
        c.O.ReturnStatus(rc);
        c.O.Done(0xFE, 1, 0, 0);
        if (rcVar != null) c.Vars[rcVar] = (long)rc;
    }

    static object Literal(List<Tok> t, ref int i, Ctx c)
    {
        var k = t[i++];
        switch (k.Kind)
        {
            case K.Str: return k.Text;
            case K.Num: return Number(k.Text);
            case K.Sym when (k.Text == "-" || k.Text == "+") && i < t.Count && t[i].Kind == K.Num:
                var n = Number(t[i++].Text);
                return k.Text == "+" ? n : n is long l ? -l : -(double)n;
            case K.Var:
                if (!c.Vars.TryGetValue(k.Text, out var v)) throw new SqlError(137, $"Must declare the scalar variable \"{k.Text}\".");
                return v;
            case K.Word when k.Is("NULL"): return null;
            case K.Word: return k.Text;
        }
        throw TSql.Syntax(t, i - 1);
    }

    static object Number(string s) =>
        long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? l : double.Parse(s, CultureInfo.InvariantCulture);

    (string Name, string Body, List<ProcParam> Params)? Proc(string name)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "SELECT name, definition FROM __procedures WHERE name = @n";
        cmd.Parameters.AddWithValue("@n", name);
        string pname, body;
        using (var r = cmd.ExecuteReader())
        {
            if (!r.Read()) return null;
            pname = r.GetString(0);
            body = r.GetString(1);
        }
        cmd.CommandText = "SELECT parameter_name, data_type, default_value FROM __parameters WHERE specific_name = @n ORDER BY ordinal_position";
        var ps = new List<ProcParam>();
        using (var r = cmd.ExecuteReader())
            while (r.Read()) ps.Add(new ProcParam(r.GetString(0), r.GetString(1), r.IsDBNull(2) ? null : r.GetString(2)));
        return (pname, body, ps);
    }

    /// <summary>Binds the arguments to the kept procedure's parameters and runs its body.</summary>
    int CallProc(string name, List<Arg> args, Tokens o)
    {
        var (pname, body, ps) = Proc(name) ?? throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
        var ctx = new Ctx { O = o, InProc = true, Proc = pname };
        try
        {
            for (int k = 0; k < args.Count; k++)
            {
                var a = args[k];
                ProcParam p;
                if (a.Name != null)
                    p = ps.Find(x => x.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase)) ?? throw new SqlError(8145, $"{a.Name} is not a parameter for procedure {pname}.");
                else if (k < ps.Count) p = ps[k];
                else throw new SqlError(8144, $"Procedure or function {pname} has too many arguments specified.");
                if (!a.IsDefault) ctx.Vars[p.Name] = ConvertTo(a.Value, p.Type);
            }
            foreach (var p in ps)
            {
                if (ctx.Vars.ContainsKey(p.Name)) continue;
                if (p.Default == null) throw new SqlError(201, $"Procedure or function '{pname}' expects parameter '{p.Name}', which was not supplied.");
                int i = 0;
                ctx.Vars[p.Name] = ConvertTo(Literal(TSql.Lex(p.Default), ref i, ctx), p.Type);
            }
            foreach (var s in TSql.Parse(body))
                if (!Run(s, ctx)) break;
        }
        catch (SqlError e)
        {
            e.Proc ??= pname;
            throw;
        }
        return ctx.Return ?? 0;
    }

    /// <summary>CREATE/ALTER PROCEDURE name [(] @p type [(n)] [= default] [OUTPUT], ... [)] AS body: kept in the database.</summary>
    void SaveProc(Stmt s, bool alter)
    {
        var t = s.T;
        int i = 2;
        string name = TSql.ReadName(t, ref i);
        bool exists = Proc(name) != null;
        if (exists && !alter) throw new SqlError(2714, $"There is already an object named '{name}' in the database.");
        if (!exists && alter) throw new SqlError(208, $"Invalid object name '{name}'.");
        var ps = new List<(string Name, string Type, int? Len, string Default)>();
        if (i < t.Count && t[i].IsSym("(")) i++;
        while (i < t.Count && t[i].Kind == K.Var)
        {
            string pn = t[i++].Text;
            if (i < t.Count && t[i].Is("AS")) i++;
            if (i >= t.Count || !t[i].IsName) throw TSql.Syntax(t, i);
            string type = t[i++].Text.ToLowerInvariant();
            int? len = null;
            if (i < t.Count && t[i].IsSym("("))
            {
                len = t[i + 1].Is("max") ? -1 : int.Parse(t[i + 1].Text, CultureInfo.InvariantCulture);
                i = t.FindIndex(i, x => x.IsSym(")")) + 1;
            }
            // A char type without a length gets length 1 as in SQL Server, but lengths are only
            // recorded for the catalog and never used to truncate values.
            if (len == null && type is "nvarchar" or "varchar" or "char" or "nchar") len = 1;
            if (type is "text" or "ntext") len = 2147483647 / (type == "ntext" ? 2 : 1);
            string def = null;
            if (i < t.Count && t[i].IsSym("="))
            {
                int start = ++i;
                while (i < t.Count && !t[i].IsSym(",") && !t[i].IsSym(")") && !t[i].Is("AS") && !t[i].Is("OUTPUT") && !t[i].Is("OUT")) i++;
                if (i >= t.Count) throw TSql.Syntax(t, i);
                def = s.Source.Substring(t[start].Start, t[i].Start - t[start].Start).Trim();
            }
            while (i < t.Count && (t[i].Is("OUTPUT") || t[i].Is("OUT") || t[i].Is("READONLY"))) i++;
            ps.Add((pn, type, len, def));
            if (i < t.Count && t[i].IsSym(",")) i++;
        }
        if (i < t.Count && t[i].IsSym(")")) i++;
        // WITH options such as RECOMPILE or ENCRYPTION are skipped and have no effect.
        if (i < t.Count && t[i].Is("WITH")) while (i < t.Count && !t[i].Is("AS")) i++;
        if (i + 1 >= t.Count || !t[i].Is("AS")) throw TSql.Syntax(t, i);
        // The body is stored as text and parsed only when the procedure runs, so its syntax errors
        // surface at call time, while SQL Server rejects them at CREATE.
        var body = s.Source.Substring(t[i + 1].Start);
        Run(_conn, "DELETE FROM __procedures WHERE name = @n; DELETE FROM __parameters WHERE specific_name = @n", ("@n", name));
        Run(_conn, "INSERT INTO __procedures VALUES (@n, @d, @c)", ("@n", name), ("@d", body), ("@c", DateTime.Now.ToString(DateFormat)));
        for (int k = 0; k < ps.Count; k++)
            Run(_conn, "INSERT INTO __parameters VALUES (@n, @o, @p, @t, @l, @d)",
                ("@n", name), ("@o", k + 1), ("@p", ps[k].Name), ("@t", ps[k].Type), ("@l", ps[k].Len), ("@d", ps[k].Default));
    }

    /// <summary>Runs one SQLite statement; its rows typed as SQL Server would type them, or null with the rows changed.</summary>
    ResultSet Query(string sql, List<string> vars, Ctx c, out int changed)
    {
        if (sql.Contains("sysdatabases", StringComparison.OrdinalIgnoreCase)) FillSysDatabases();
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = sql;
        foreach (var v in vars.Distinct(StringComparer.OrdinalIgnoreCase))
        {
            if (!c.Vars.TryGetValue(v, out var val)) throw new SqlError(137, $"Must declare the scalar variable \"{v}\".");
            cmd.Parameters.AddWithValue(v, ToDb(val));
        }
        try
        {
            using var r = cmd.ExecuteReader();
            changed = r.RecordsAffected;
            if (r.FieldCount == 0) return null;
            var decl = new string[r.FieldCount];
            var rows = new List<object[]>();
            while (r.Read())
            {
                var row = new object[r.FieldCount];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                    var d = r.GetDataTypeName(i);
                    if (row[i] != null || d != "BLOB") decl[i] ??= d;
                }
                rows.Add(row);
            }
            var rs = new ResultSet();
            for (int i = 0; i < r.FieldCount; i++)
            {
                if (decl[i] == null)
                    try { decl[i] = r.GetDataTypeName(i); } catch (Exception) { decl[i] = ""; }
                var type = TypeOf(decl[i], rows.Select(x => x[i]).FirstOrDefault(x => x != null), rows.All(x => x[i] is not long l || (l >= int.MinValue && l <= int.MaxValue)));
                var colName = r.GetName(i);
                // A column name that is not a plain identifier, such as an alias with a space, is
                // sent empty, while SQL Server sends such names as written.
                rs.Names.Add(System.Text.RegularExpressions.Regex.IsMatch(colName, @"^[\p{L}_#$][\p{L}\p{N}_#$@]*$") ? colName : "");
                rs.Types.Add(type);
                foreach (var row in rows) row[i] = row[i] == null ? null : ToColumn(row[i], type);
                rs.Long.Add(rows.Any(x => x[i] is string s && s.Length > 4000 || x[i] is byte[] b && b.Length > 8000));
            }
            rs.Rows = rows;
            return rs;
        }
        catch (SqliteException e)
        {
            throw Map(e);
        }
    }

    static ColType? Family(string decl)
    {
        // Without a declared type SQLite names the value's storage class in capitals: typed by the values.
        if (decl is "TEXT" or "REAL" or "BLOB") return null;
        var d = (decl ?? "").ToLowerInvariant();
        if (d.StartsWith("bigint")) return ColType.BigInt;
        if (d == "integer") return null;
        if (d.StartsWith("smallint")) return ColType.SmallInt;
        if (d.StartsWith("tinyint")) return ColType.TinyInt;
        if (d.Contains("int")) return ColType.Int;
        if (d.StartsWith("bit") || d.StartsWith("bool")) return ColType.Bit;
        if (d.Contains("char") || d.Contains("text") || d.Contains("clob") || d.Contains("xml") || d.Contains("uniqueidentifier") || d == "sysname") return ColType.Text;
        if (d.Contains("date") || d.Contains("time")) return ColType.Date;
        // decimal, numeric and money all map to float here, and uniqueidentifier and xml to text,
        // so exact decimal values can lose precision, while SQL Server keeps each type.
        if (d.Contains("float") || d.Contains("real") || d.Contains("double") || d.Contains("dec") || d.Contains("num") || d.Contains("money")) return ColType.Float;
        if (d.Contains("binary") || d.Contains("image") || (d == "blob")) return ColType.Binary;
        return null;
    }

    static ColType TypeOf(string decl, object sample, bool fitsInt)
    {
        var f = Family(decl);
        if (f != null && !(f == ColType.Binary && sample is not null and not byte[])) return f.Value;
        return sample switch
        {
            long => fitsInt ? ColType.Int : ColType.BigInt,
            double => ColType.Float,
            byte[] => ColType.Binary,
            string v when System.Text.RegularExpressions.Regex.IsMatch(v, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$") => ColType.Date,
            null when decl?.ToLowerInvariant() == "integer" => ColType.Int,
            _ => ColType.Text,
        };
    }

    static object ToColumn(object v, ColType type)
    {
        var inv = CultureInfo.InvariantCulture;
        try
        {
            switch (type)
            {
                case ColType.Int: return Convert.ToInt32(v is string s ? double.Parse(s, inv) : v, inv);
                case ColType.BigInt: return Convert.ToInt64(v is string s2 ? double.Parse(s2, inv) : v, inv);
                case ColType.SmallInt: return Convert.ToInt16(v is string s5 ? double.Parse(s5, inv) : v, inv);
                case ColType.TinyInt: return Convert.ToByte(v is string s6 ? double.Parse(s6, inv) : v, inv);
                case ColType.Bit: return v is string s3 ? s3 == "1" || s3.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToDouble(v, inv) != 0;
                case ColType.Float: return Convert.ToDouble(v, inv);
                case ColType.Date: return v is string s4 ? DateTime.Parse(s4, inv) : throw new FormatException();
                case ColType.Binary: return v as byte[] ?? System.Text.Encoding.UTF8.GetBytes(Convert.ToString(v, inv));
                default: return v is double d ? d.ToString("R", inv) : v is byte[] b ? Convert.ToHexString(b) : Convert.ToString(v, inv);
            }
        }
        catch (Exception e) when (e is FormatException or OverflowException or InvalidCastException)
        {
            throw new SqlError(type == ColType.Date ? 241 : 245, type == ColType.Date
                ? "Conversion failed when converting date and/or time from character string."
                : $"Conversion failed when converting the value '{v}' to data type {type.ToString().ToLowerInvariant()}.");
        }
    }

    /// <summary>A value for a parameter or variable of a declared T-SQL type.</summary>
    static object ConvertTo(object v, string type)
    {
        if (v == null || v is DBNull) return null;
        var f = Family(type);
        if (f == null) return type.Equals("integer", StringComparison.OrdinalIgnoreCase) ? ConvertTo(v, "int") : v;
        // Declared lengths are not applied, so a varchar(3) given 'abcdef' stays whole, where SQL
        // Server truncates it to 'abc'.
        if (f == ColType.Text) return v is DateTime dt ? dt.ToString(DateFormat) : v is bool b ? (b ? "1" : "0") : ToColumn(v, ColType.Text);
        // Every integer type becomes a long with no range check for its declared size, so a
        // tinyint given 300 keeps 300, where SQL Server raises an arithmetic overflow.
        if (f is ColType.Int or ColType.BigInt or ColType.SmallInt or ColType.TinyInt) return v is bool b2 ? (b2 ? 1L : 0L) : (long)ToColumn(v, ColType.BigInt);
        if (f == ColType.Bit) return v is bool b3 ? b3 : ToColumn(v, ColType.Bit);
        if (f == ColType.Date) return v is DateTime or DateTimeOffset ? v : ToColumn(Convert.ToString(v, CultureInfo.InvariantCulture), ColType.Date);
        if (f == ColType.Float) return v is string s ? ToColumn(s, ColType.Float) : Convert.ToDouble(v, CultureInfo.InvariantCulture);
        return v;
    }

    /// <summary>The SQLite value of a .NET value; dates as text that sorts as it compares.</summary>
    static object ToDb(object v) => v switch
    {
        null => DBNull.Value,
        bool b => b ? 1L : 0L,
        DateTime d => d.ToString(DateFormat, CultureInfo.InvariantCulture),
        DateTimeOffset d => d.ToString(DateFormat + " zzz", CultureInfo.InvariantCulture),
        decimal m => (double)m,
        Guid g => g.ToString().ToUpperInvariant(),
        _ => v,
    };

    public static SqlError ToSqlError(Exception e) => e switch
    {
        SqlError s => s,
        SqliteException q => Map(q),
        _ => new SqlError(50000, e.Message),
    };

    /// <summary>SQLite's messages as SQL Server words them.</summary>
    static SqlError Map(SqliteException e)
    {
        var m = System.Text.RegularExpressions.Regex.Match(e.Message, @"^SQLite Error \d+: '(.*)'\.?$", System.Text.RegularExpressions.RegexOptions.Singleline);
        var msg = m.Success ? m.Groups[1].Value : e.Message;
        string After(string prefix) => msg.Substring(prefix.Length).Trim();
        if (msg.StartsWith("no such table:")) return new SqlError(208, $"Invalid object name '{After("no such table:")}'.");
        if (msg.StartsWith("no such column:")) return new SqlError(207, $"Invalid column name '{After("no such column:")}'.");
        if (msg.StartsWith("no such function:")) return new SqlError(195, $"'{After("no such function:")}' is not a recognized built-in function name.");
        var near = System.Text.RegularExpressions.Regex.Match(msg, "^near \"(.*)\": syntax error$");
        if (near.Success) return new SqlError(102, $"Incorrect syntax near '{near.Groups[1].Value}'.");
        var exists = System.Text.RegularExpressions.Regex.Match(msg, @"^(table|view|index) (.*) already exists$");
        if (exists.Success) return new SqlError(2714, $"There is already an object named '{exists.Groups[2].Value.Trim('"')}' in the database.");
        if (msg.StartsWith("NOT NULL constraint failed:")) return new SqlError(515, $"Cannot insert the value NULL into column '{After("NOT NULL constraint failed:")}'; column does not allow nulls.");
        if (msg.StartsWith("UNIQUE constraint failed:")) return new SqlError(2627, $"Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key ({After("UNIQUE constraint failed:")}).");
        return new SqlError(50000, msg);
    }
}
