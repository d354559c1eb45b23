// Stands in for SQL Server's T-SQL parser: splits a batch into statements (with or without ';') and
// turns the T-SQL forms the product sends into SQLite SQL.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer;

/// <summary>
/// Lexes T-SQL into tokens, splits the tokens into statements by keyword and bracket or CASE depth
/// instead of a full grammar, and rewrites each statement token by token into SQLite text. Many
/// forms that SQL Server's parser would reject pass through unchanged.
/// </summary>
enum K { Word, Quoted, Str, Num, Var, SysVar, Sym }

sealed class Tok
{
    public K Kind;
    public string Text;
    public int Start;

    public bool Is(string word) => Kind == K.Word && Text.Equals(word, StringComparison.OrdinalIgnoreCase);
    public bool IsSym(string s) => Kind == K.Sym && Text == s;
    public bool IsName => Kind == K.Word || Kind == K.Quoted;
    public override string ToString() => Text;
}

/// <summary>One statement, a BEGIN..END block or an IF.</summary>
sealed class Stmt
{
    public List<Tok> T = new List<Tok>();
    public List<Stmt> Block;
    public List<Tok> Cond;
    public Stmt Then, Else;
    public string Source;
}

sealed class SqlError : Exception
{
    public readonly int Number;
    public string Proc;

    public SqlError(int number, string message) : base(message) { Number = number; }
}

static class TSql
{
    static readonly HashSet<string> StartWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "USE", "EXEC", "EXECUTE", "DECLARE",
        "SET", "PRINT", "RETURN", "TRUNCATE", "COMMIT", "ROLLBACK", "BEGIN", "IF", "WHILE",
    };

    /// <summary>Splits a script into batches on lines holding only GO.</summary>
    public static IEnumerable<string> Batches(string script) =>
        Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(b => b.Trim() != "");

    public static List<Tok> Lex(string s)
    {
        var l = new List<Tok>();
        int i = 0;
        char At(int j) => j < s.Length ? s[j] : '\0';
        void Add(K k, string text, int start) => l.Add(new Tok { Kind = k, Text = text, Start = start });
        string Quoted(char close)
        {
            var sb = new StringBuilder();
            for (i++; ; i++)
            {
                if (i >= s.Length) throw new SqlError(105, $"Unclosed quotation mark after the character string '{sb}'.");
                if (s[i] == close)
                {
                    if (At(i + 1) != close) { i++; return sb.ToString(); }
                    i++;
                }
                sb.Append(s[i]);
            }
        }
        while (i < s.Length)
        {
            char c = s[i];
            int st = i;
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && At(i + 1) == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if (c == '/' && At(i + 1) == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; continue; }
            // The N prefix is dropped, so N'..' and '..' give the same Str token; SQL Server types
            // the first as nvarchar and the second as varchar.
            if ((c == 'N' || c == 'n') && At(i + 1) == '\'') { i++; c = '\''; }
            if (c == '\'') { Add(K.Str, Quoted('\''), st); continue; }
            if (c == '[') { Add(K.Quoted, Quoted(']'), st); continue; }
            if (c == '"') { Add(K.Quoted, Quoted('"'), st); continue; }
            if (c == '@')
            {
                bool sys = At(i + 1) == '@';
                for (i += sys ? 2 : 1; i < s.Length && IsWordChar(s[i]); i++) { }
                Add(sys ? K.SysVar : K.Var, s.Substring(st, i - st), st);
                continue;
            }
            if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(i + 1))))
            {
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.' ||
                       ((s[i] == '+' || s[i] == '-') && (s[i - 1] == 'e' || s[i - 1] == 'E') && !s.Substring(st, i - st).StartsWith("0x")))) i++;
                Add(K.Num, s.Substring(st, i - st), st);
                continue;
            }
            if (IsWordChar(c))
            {
                while (i < s.Length && IsWordChar(s[i])) i++;
                Add(K.Word, s.Substring(st, i - st), st);
                continue;
            }
            var two = s.Substring(i, Math.Min(2, s.Length - i));
            if (two is "<>" or "<=" or ">=" or "!=" or "!<" or "!>" or "||") { Add(K.Sym, two, st); i += 2; continue; }
            Add(K.Sym, c.ToString(), st);
            i++;
        }
        return l;
    }

    static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';

    public static List<Stmt> Parse(string src)
    {
        var t = Lex(src);
        int pos = 0;
        var list = new List<Stmt>();
        while (pos < t.Count)
        {
            if (t[pos].IsSym(";")) { pos++; continue; }
            list.Add(ParseOne(t, ref pos, src));
        }
        return list;
    }

    static Stmt ParseOne(List<Tok> t, ref int pos, string src)
    {
        while (pos < t.Count && t[pos].IsSym(";")) pos++;
        if (pos >= t.Count) throw new SqlError(102, "Incorrect syntax near the end of the batch.");
        var s = new Stmt { Source = src };
        var first = t[pos];
        int at = pos;
        bool next(string w) => at + 1 < t.Count && t[at + 1].Is(w);
        if (first.Is("BEGIN") && !next("TRAN") && !next("TRANSACTION"))
        {
            s.Block = new List<Stmt>();
            for (pos++; pos < t.Count && !t[pos].Is("END");)
            {
                if (t[pos].IsSym(";")) { pos++; continue; }
                s.Block.Add(ParseOne(t, ref pos, src));
            }
            if (pos >= t.Count) throw new SqlError(102, "Incorrect syntax near the end of the batch: BEGIN without END.");
            pos++;
            return s;
        }
        if (first.Is("IF"))
        {
            s.Cond = new List<Tok>();
            int depth = 0;
            for (pos++; pos < t.Count && !(depth == 0 && StartWords.Contains(t[pos].Text) && t[pos].Kind == K.Word); pos++)
            {
                if (t[pos].IsSym("(")) depth++;
                if (t[pos].IsSym(")")) depth--;
                s.Cond.Add(t[pos]);
            }
            s.Then = ParseOne(t, ref pos, src);
            while (pos < t.Count && t[pos].IsSym(";")) pos++;
            if (pos < t.Count && t[pos].Is("ELSE")) { pos++; s.Else = ParseOne(t, ref pos, src); }
            return s;
        }
        // The body runs to the end of the batch wherever this statement stands; SQL Server raises
        // an error when CREATE or ALTER of a procedure, view, function or trigger is not the first
        // statement of its batch.
        if ((first.Is("CREATE") || first.Is("ALTER")) && pos + 1 < t.Count &&
            (next("PROC") || next("PROCEDURE") || next("VIEW") || next("FUNCTION") || next("TRIGGER")))
        {
            s.T.AddRange(t.Skip(pos));
            pos = t.Count;
            return s;
        }
        string kind = first.Text.ToUpperInvariant();
        int d = 0, cases = 0;
        bool seenSelect = false, seenSet = false;
        s.T.Add(first);
        for (pos++; pos < t.Count; pos++)
        {
            var k = t[pos];
            if (d == 0 && cases == 0)
            {
                if (k.IsSym(";") || k.Is("END") || k.Is("ELSE")) break;
                if (k.Kind == K.Word && StartWords.Contains(k.Text) && !Continues(kind, t[pos - 1], k, seenSelect, seenSet)) break;
            }
            if (k.IsSym("(")) d++;
            else if (k.IsSym(")")) d--;
            else if (k.Is("CASE")) cases++;
            else if (k.Is("END")) cases--;
            else if (d == 0 && (k.Is("SELECT") || k.Is("VALUES"))) seenSelect = true;
            else if (d == 0 && k.Is("SET")) seenSet = true;
            s.T.Add(k);
        }
        return s;
    }

    /// <summary>Whether a statement word inside a statement belongs to it (INSERT .. SELECT, UNION SELECT, UPDATE .. SET, ON DELETE, DROP TABLE IF).</summary>
    static bool Continues(string kind, Tok prev, Tok k, bool seenSelect, bool seenSet)
    {
        if (prev.Is("ON") || prev.Is("TABLE") || prev.Is("VIEW") || prev.Is("PROCEDURE") || prev.Is("INDEX")) return true;
        if (k.Is("SELECT"))
            return prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT") || (kind == "INSERT" && !seenSelect);
        if (k.Is("SET")) return kind == "UPDATE" && !seenSet;
        return false;
    }

    /// <summary>The last part of a possibly qualified name ([dbo].[x], dbo.x, db..x); advances i past it.</summary>
    public static string ReadName(List<Tok> t, ref int i)
    {
        if (i >= t.Count || !t[i].IsName) throw Syntax(t, i);
        string name = t[i++].Text;
        while (i + 1 < t.Count && t[i].IsSym("."))
        {
            i++;
            if (t[i].IsSym(".")) i++;
            if (i >= t.Count || !t[i].IsName) throw Syntax(t, i);
            name = t[i++].Text;
        }
        return name;
    }

    public static SqlError Syntax(List<Tok> t, int i) =>
        new SqlError(102, i < t.Count ? $"Incorrect syntax near '{t[i].Text}'." : "Incorrect syntax near the end of the statement.");

    static readonly HashSet<string> CharTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "nvarchar", "varchar", "char", "nchar", "text", "ntext", "sysname" };

    /// <summary>SQLite text of a T-SQL statement; the @variables it uses are added to vars.</summary>
    public static string Translate(List<Tok> t, List<string> vars)
    {
        var o = new List<string>();
        bool createTable = t.Count > 1 && t[0].Is("CREATE") && t[1].Is("TABLE");
        bool identity = false;
        string limit = null;
        bool Next(int i, string sym) => i + 1 < t.Count && t[i + 1].IsSym(sym);
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            if (k.Is("TOP") && i > 0 && (t[i - 1].Is("SELECT") || t[i - 1].Is("DISTINCT")))
            {
                if (Next(i, "("))
                {
                    int close = t.FindIndex(i, x => x.IsSym(")"));
                    limit = string.Join(" ", t.GetRange(i + 2, close - i - 2).Select(x => x.Text));
                    i = close;
                }
                else limit = t[++i].Text;
                continue;
            }
            if (k.IsName)
            {
                // Database qualifiers are dropped, so db..x and db.dbo.x both become x and resolve
                // in the current database, unlike SQL Server.
                if (Next(i, ".") && i + 2 < t.Count && t[i + 2].IsSym(".")) { i += 2; continue; }
                if (Next(i, ".") && i + 3 < t.Count && t[i + 2].Text.Equals("dbo", StringComparison.OrdinalIgnoreCase) && t[i + 3].IsSym(".")) { i += 3; continue; }
                if (k.Text.Equals("dbo", StringComparison.OrdinalIgnoreCase) && Next(i, ".")) { i++; continue; }
                if (k.Is("information_schema") && Next(i, ".") && i + 2 < t.Count) { o.Add("information_schema_" + t[i + 2].Text); i += 2; continue; }
            }
            if (k.Kind == K.Word)
            {
                switch (k.Text.ToUpperInvariant())
                {
                    case "ISNULL": o.Add("ifnull"); continue;
                    case "TRUNCATE" when i + 1 < t.Count && t[i + 1].Is("TABLE"):
                        o.Add("DELETE FROM"); i++; continue;
                    case "GETDATE" when Next(i, "("):
                        o.Add("strftime('%Y-%m-%d %H:%M:%f','now','localtime')"); i += 2; continue;
                    case "GETUTCDATE" when Next(i, "("):
                        o.Add("strftime('%Y-%m-%d %H:%M:%f','now')"); i += 2; continue;
                    // SCOPE_IDENTITY and @@IDENTITY both become last_insert_rowid(); SQL Server
                    // keeps them apart, as SCOPE_IDENTITY leaves out rows inserted by triggers.
                    case "SCOPE_IDENTITY" when Next(i, "("):
                        o.Add("last_insert_rowid()"); i += 2; continue;
                    case "CLUSTERED":
                    case "NONCLUSTERED":
                        continue;
                    // The seed and increment inside IDENTITY(..) are skipped, and SQLite
                    // AUTOINCREMENT counts from 1 by 1.
                    case "IDENTITY" when createTable && Next(i, "("):
                        i = t.FindIndex(i, x => x.IsSym(")"));
                        o[o.Count - 1] = "INTEGER";
                        o.Add("PRIMARY KEY AUTOINCREMENT");
                        identity = true;
                        continue;
                    case "PRIMARY" when identity && i + 1 < t.Count && t[i + 1].Is("KEY"):
                        i++;
                        if (i + 1 < t.Count && t[i + 1].Is("CLUSTERED")) i++;
                        if (Next(i, "(")) i = t.FindIndex(i, x => x.IsSym(")"));
                        if (o.Count > 1 && o[o.Count - 2].Equals("CONSTRAINT", StringComparison.OrdinalIgnoreCase)) o.RemoveRange(o.Count - 2, 2);
                        if (o[o.Count - 1] == "," && Next(i, ")")) o.RemoveAt(o.Count - 1);
                        continue;
                    case "MAX" when i > 0 && t[i - 1].IsSym("("):
                        o.Add("-1"); continue;
                }
                if (createTable && CharTypes.Contains(k.Text) && i > 0 && t[i - 1].IsName)
                {
                    o.Add(k.Text);
                    if (Next(i, "("))
                    {
                        int close = t.FindIndex(i, x => x.IsSym(")"));
                        o.Add("(" + string.Join(" ", t.GetRange(i + 2, close - i - 2).Select(x => x.Is("max") ? "-1" : x.Text)) + ")");
                        i = close;
                    }
                    o.Add("COLLATE NOCASE");
                    continue;
                }
            }
            switch (k.Kind)
            {
                case K.Quoted: o.Add("\"" + k.Text.Replace("\"", "\"\"") + "\""); break;
                case K.Str: o.Add("'" + k.Text.Replace("'", "''") + "'"); break;
                case K.Var: o.Add(k.Text); vars.Add(k.Text); break;
                case K.SysVar:
                    o.Add(k.Text.ToUpperInvariant() switch
                    {
                        "@@IDENTITY" => "last_insert_rowid()",
                        "@@ROWCOUNT" => "changes()",
                        _ => $"sysvar('{k.Text.Substring(2).ToUpperInvariant()}')",
                    });
                    break;
                // '+' becomes || only next to a string literal; between two text columns or
                // variables it stays + and SQLite adds them as numbers, where SQL Server
                // concatenates.
                case K.Sym when k.Text == "+" && ((i > 0 && t[i - 1].Kind == K.Str) || (i + 1 < t.Count && t[i + 1].Kind == K.Str)):
                    o.Add("||"); break;
                default: o.Add(k.Text); break;
            }
        }
        var sql = string.Join(" ", o);
        return limit == null ? sql : sql + " LIMIT " + limit;
    }
}
