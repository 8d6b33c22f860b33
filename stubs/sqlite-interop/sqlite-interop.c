// Stand-in for the native SQLite.Interop library of System.Data.SQLite: the *_interop functions over Debian's libsqlite3,
// where the SQL Server forms of the services' statements are rewritten into SQLite before a statement is prepared.
#include <ctype.h>
#include <math.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <sqlite3.h>

/* UTF-8 texts: the pointer, and its length in bytes in *len. */
#define TEXT8(expr) { const char *s = (expr); *len = s ? (int)strlen(s) : 0; return s; }
/* UTF-16 texts: the pointer, and its length in bytes in *len. */
#define TEXT16(expr) { const unsigned short *s = (expr); int n = 0; if (s) while (s[n]) n++; *len = n * 2; return s; }

const char *sqlite3_bind_parameter_name_interop(sqlite3_stmt *stmt, int i, int *len) TEXT8(sqlite3_bind_parameter_name(stmt, i))
const char *sqlite3_column_name_interop(sqlite3_stmt *stmt, int i, int *len) TEXT8(sqlite3_column_name(stmt, i))
const void *sqlite3_column_name16_interop(sqlite3_stmt *stmt, int i, int *len) TEXT16(sqlite3_column_name16(stmt, i))
/* INTEGER is SQLite's spelling of the int key columns (INTEGER PRIMARY KEY): reported as int, SQL Server's type, they read as Int32. */
static const char *int_key(const char *type) { return type && !strcmp(type, "INTEGER") ? "int" : type; }
const char *sqlite3_column_decltype_interop(sqlite3_stmt *stmt, int i, int *len) TEXT8(int_key(sqlite3_column_decltype(stmt, i)))
const void *sqlite3_column_decltype16_interop(sqlite3_stmt *stmt, int i, int *len) TEXT16(sqlite3_column_decltype16(stmt, i))
const char *sqlite3_column_database_name_interop(sqlite3_stmt *stmt, int i, int *len) TEXT8(sqlite3_column_database_name(stmt, i))
const void *sqlite3_column_database_name16_interop(sqlite3_stmt *stmt, int i, int *len) TEXT16(sqlite3_column_database_name16(stmt, i))
const char *sqlite3_column_table_name_interop(sqlite3_stmt *stmt, int i, int *len) TEXT8(sqlite3_column_table_name(stmt, i))
const void *sqlite3_column_table_name16_interop(sqlite3_stmt *stmt, int i, int *len) TEXT16(sqlite3_column_table_name16(stmt, i))
const char *sqlite3_column_origin_name_interop(sqlite3_stmt *stmt, int i, int *len) TEXT8(sqlite3_column_origin_name(stmt, i))
const void *sqlite3_column_origin_name16_interop(sqlite3_stmt *stmt, int i, int *len) TEXT16(sqlite3_column_origin_name16(stmt, i))
const char *sqlite3_errmsg_interop(sqlite3 *db, int *len) TEXT8(sqlite3_errmsg(db))

const unsigned char *sqlite3_column_text_interop(sqlite3_stmt *stmt, int i, int *len)
{
    const unsigned char *s = sqlite3_column_text(stmt, i);
    *len = sqlite3_column_bytes(stmt, i);
    return s;
}

const void *sqlite3_column_text16_interop(sqlite3_stmt *stmt, int i, int *len)
{
    const void *s = sqlite3_column_text16(stmt, i);
    *len = sqlite3_column_bytes16(stmt, i);
    return s;
}

const unsigned char *sqlite3_value_text_interop(sqlite3_value *v, int *len)
{
    const unsigned char *s = sqlite3_value_text(v);
    *len = sqlite3_value_bytes(v);
    return s;
}

const void *sqlite3_value_text16_interop(sqlite3_value *v, int *len)
{
    const void *s = sqlite3_value_text16(v);
    *len = sqlite3_value_bytes16(v);
    return s;
}

int sqlite3_changes_interop(sqlite3 *db) { return sqlite3_changes(db); }
int sqlite3_malloc_size_interop(void *p) { return (int)sqlite3_msize(p); }
static void end_conn(sqlite3 *db);
int sqlite3_close_interop(sqlite3 *db) { end_conn(db); return sqlite3_close_v2(db); }
int sqlite3_finalize_interop(sqlite3_stmt *stmt) { return sqlite3_finalize(stmt); }
int sqlite3_reset_interop(sqlite3_stmt *stmt) { return sqlite3_reset(stmt); }
int sqlite3_backup_finish_interop(sqlite3_backup *b) { return sqlite3_backup_finish(b); }
int sqlite3_blob_close_interop(sqlite3_blob *b) { return sqlite3_blob_close(b); }

/* needCollSeq asks for the internal collating sequence of the call; the public API has none, so it is not kept. */
int sqlite3_create_function_interop(sqlite3 *db, const char *name, int nArgs, int nType, void *user,
    void (*func)(sqlite3_context *, int, sqlite3_value **), void (*step)(sqlite3_context *, int, sqlite3_value **),
    void (*final)(sqlite3_context *), int needCollSeq)
{
    return sqlite3_create_function(db, name, nArgs, nType, user, func, step, final);
}

/* A statement in SQL Server's dialect rewritten into SQLite's: out holds the text, map[i] the offset in the original of out[i]. */
/* A connection's T-SQL batch, as SQL Server keeps it while a batch runs: its DATEFORMAT, its declared variables (and ?if, the value of the
   last IF's condition), the text of the batch still to run, of which each later statement's text is a shorter end, and the length of
   the text after the last IF's condition, whose next prepare picks the part that the condition chose. */
typedef struct var_s { struct var_s *next; sqlite3_value *value; char type, name[1]; } var_t;
typedef struct conn_s { struct conn_s *next; sqlite3 *db; var_t *vars; char *batch; int batchLen, ifLen; char fmt[4]; } conn_t;
static conn_t *conns;

typedef struct { char *out; int *map, n, cap, tsql, wrap, datearg; const char *sql; char fmt[4]; conn_t *c; sqlite3 *db; } rewrite_t;

static void put(rewrite_t *r, const char *s, int n, const char *at, int own)
{
    int i;
    if (r->n + n + 1 > r->cap)
    {
        r->cap = (r->n + n + 1) * 2;
        r->out = sqlite3_realloc(r->out, r->cap);
        r->map = sqlite3_realloc(r->map, r->cap * (int)sizeof(int));
    }
    for (i = 0; i < n; i++)
    {
        r->out[r->n] = s[i];
        r->map[r->n++] = (int)(at - r->sql) + (own ? i : 0);
    }
    r->out[r->n] = 0;
}
#define PUT(r, s, at) put(r, s, (int)strlen(s), at, 0)
#define COPY(r, p, q) put(r, p, (int)((q) - (p)), p, 1)

static int isword(char c) { return isalnum((unsigned char)c) || c == '_' || c == '@' || c == '#' || c == '$' || (c & 0x80); }
static const char *ws(const char *p, const char *e) { while (p < e && isspace((unsigned char)*p)) p++; return p; }
static int kw(const char *p, const char *e, const char *w)
{
    int n = (int)strlen(w);
    return e - p >= n && !sqlite3_strnicmp(p, w, n) && (p + n == e || !isword(p[n]));
}

/* The end of the token at p: a quoted text or name, a group in brackets, a comment, a word or one character. */
static const char *token_end(const char *p, const char *e)
{
    const char *q = p + 1;
    char c = *p == '[' ? ']' : *p;
    if (c == '\'' || c == '"' || c == ']')
    {
        for (; q < e; q++)
            if (*q == c && (c == ']' || q + 1 == e || q[1] != c))
                return q + 1;
            else if (*q == c)
                q++;
        return e;
    }
    if (c == '(')
    {
        while (q < e && *q != ')')
            q = token_end(q, e);
        return q < e ? q + 1 : e;
    }
    if (c == '-' && q < e && *q == '-')
        while (q < e && *q != '\n')
            q++;
    else if (c == '/' && q < e && *q == '*')
    {
        for (q++; q + 1 < e && !(*q == '*' && q[1] == '/'); q++);
        return q + 1 < e ? q + 2 : e;
    }
    else if (isword(c))
        while (q < e && isword(*q))
            q++;
    return q;
}

/* (NOLOCK) at p: the end of the hint, else 0. */
static const char *nolock(const char *p, const char *e)
{
    if (p >= e || *p != '(' || !kw(p = ws(p + 1, e), e, "NOLOCK"))
        return 0;
    p = ws(p + 6, e);
    return p < e && *p == ')' ? p + 1 : 0;
}

/* The first token at the top level of p..e that is the word w, or the character w[0] when w has one; e when none. */
static const char *find(const char *p, const char *e, const char *w)
{
    for (; p < e; p = token_end(p, e))
        if (w[1] ? kw(p, e, w) : *p == *w)
            return p;
    return e;
}

/* CAST(x AS DATE) with b at its '(': the AS, else 0. */
static const char *cast_date(const char *b, const char *e)
{
    const char *close = token_end(b, e) - 1, *as = find(b + 1, close, "AS"), *t;
    return as < close && kw(t = ws(as + 2, close), close, "DATE") && ws(t + 4, close) == close ? as : 0;
}

/* SQLite's type for CONVERT's SQL Server type. */
static const char *sqlite_type(const char *t)
{
    static const char *types[] = { "decimal", "numeric", "float", "real", "money", "varchar", "nvarchar", "char", "nchar", 0 };
    int i;
    for (i = 0; types[i]; i++)
        if (!sqlite3_strnicmp(t, types[i], (int)strlen(types[i])) && !isalpha((unsigned char)t[strlen(types[i])]))
            return i < 5 ? "REAL" : "TEXT";
    return 0;
}

/* Puts s at index i of the text, before what is there, as if it stood at the original's offset of out[i]. */
static void insert_at(rewrite_t *r, int i, const char *s)
{
    int n = (int)strlen(s), k = r->n - i, at = r->map[i];
    put(r, s, n, r->sql + at, 0);
    memmove(r->out + i + n, r->out + i, k);
    memmove(r->map + i + n, r->map + i, k * sizeof(int));
    memcpy(r->out + i, s, n);
    for (k = 0; k < n; k++)
        r->map[i + k] = at;
}

/* Whether the word at p starts a statement of its own (T-SQL needs no separator), after a statement begun with INSERT or UPDATE or not;
   the ELSE and END of a CASE are the caller's to tell apart. */
static int is_new_statement(const char *p, const char *e, const char *prev, const char *prevEnd, int insert, int values, int update)
{
    if (kw(p, e, "SELECT"))
        return !(prev && (kw(prev, prevEnd, "UNION") || kw(prev, prevEnd, "ALL") || kw(prev, prevEnd, "EXCEPT") || kw(prev, prevEnd, "INTERSECT") || kw(prev, prevEnd, "AS")) || insert && !values);
    if (kw(p, e, "IF"))
        return !(prev && (kw(prev, prevEnd, "TABLE") || kw(prev, prevEnd, "INDEX") || kw(prev, prevEnd, "VIEW") || kw(prev, prevEnd, "TRIGGER")));
    return kw(p, e, "INSERT") || kw(p, e, "UPDATE") || kw(p, e, "DELETE") || kw(p, e, "DROP") || kw(p, e, "ELSE")
        || kw(p, e, "BEGIN") || kw(p, e, "END") || kw(p, e, "DECLARE") || kw(p, e, "SET") && !update;
}

/* p past spaces and comments. */
static const char *next(const char *p, const char *e)
{
    for (p = ws(p, e); p + 1 < e && (*p == '-' && p[1] == '-' || *p == '/' && p[1] == '*'); p = ws(token_end(p, e), e));
    return p;
}

/* The end of the statement or BEGIN ... END block at p, with the ELSE part of an IF, and its ';'. */
static const char *statement_end(const char *p, const char *e)
{
    const char *q, *prev = 0, *prevEnd = 0;
    int depth = 0, insert, update;
    p = next(p, e);
    if (kw(p, e, "IF"))
    {
        for (q = next(p + 2, e); q < e && !is_new_statement(q, e, 0, 0, 0, 0, 0); q = next(token_end(q, e), e));
        q = next(statement_end(q, e), e);
        return kw(q, e, "ELSE") ? statement_end(q + 4, e) : q;
    }
    if (kw(p, e, "BEGIN"))
        for (q = p; q < e; q = next(token_end(q, e), e))
            if ((depth += kw(q, e, "BEGIN") || kw(q, e, "CASE") ? 1 : kw(q, e, "END") ? -1 : 0) == 0)
                return kw(q = next(token_end(q, e), e), e, "TRY") || kw(q, e, "CATCH") ? token_end(q, e) : q;
    insert = kw(p, e, "INSERT"), update = kw(p, e, "UPDATE");
    for (q = next(token_end(p, e), e); q < e && *q != ';'; prev = q, prevEnd = token_end(q, e), q = next(prevEnd, e))
        if (kw(q, e, "CASE"))
            depth++;
        else if (depth && kw(q, e, "END"))
            depth--;
        else if (!depth && is_new_statement(q, e, prev, prevEnd, insert, 0, update))
            return q;
    return q < e ? q + 1 : e;
}

/* Inside a TRY block, p..e holds its END TRY before any END of a block begun before p, and a BEGIN CATCH after it: the CATCH block's
   first statement, else 0. */
static const char *catch_block(const char *p, const char *e)
{
    const char *q;
    int depth = 0;
    for (p = next(p, e); p < e; p = next(token_end(p, e), e))
        if (q = next(token_end(p, e), e), kw(p, e, "BEGIN") || kw(p, e, "CASE"))
            depth++;
        else if (kw(p, e, "END") && depth)
            depth--;
        else if (kw(p, e, "END") && kw(q, e, "CATCH"))
            return 0;
        else if (kw(p, e, "END") && kw(q, e, "TRY"))
            return kw(q = next(q + 3, e), e, "BEGIN") && kw(q = next(q + 5, e), e, "CATCH") ? q + 5 : 0;
    return 0;
}

static var_t *var_of(conn_t *c, const char *name, int n)
{
    var_t *v;
    for (v = c ? c->vars : 0; v; v = v->next)
        if ((int)strlen(v->name) == n && !sqlite3_strnicmp(v->name, name, n))
            return v;
    return 0;
}

/* Declares a variable of the batch, as NULL, with the affinity of its SQL Server type: 'i' integer, 'r' decimal, 't' text, 0 other. */
static var_t *declare(conn_t *c, const char *name, int n, const char *type, const char *e)
{
    var_t *v = var_of(c, name, n);
    if (!v)
    {
        v = sqlite3_malloc(sizeof *v + n);
        memcpy(v->name, name, n);
        v->name[n] = 0;
        v->next = c->vars, c->vars = v;
    }
    else
        sqlite3_value_free(v->value);
    v->value = 0;
    v->type = !type ? 0 : kw(type, e, "int") || kw(type, e, "bigint") || kw(type, e, "smallint") || kw(type, e, "tinyint") || kw(type, e, "bit") ? 'i'
        : kw(type, e, "decimal") || kw(type, e, "numeric") || kw(type, e, "float") || kw(type, e, "real") || kw(type, e, "money") ? 'r'
        : sqlite_type(type) ? 't' : 0;
    return v;
}

/* The batch is over: its state goes. */
static void end_batch(conn_t *c)
{
    var_t *v;
    while ((v = c->vars))
    {
        c->vars = v->next;
        sqlite3_value_free(v->value);
        sqlite3_free(v);
    }
    sqlite3_free(c->batch);
    c->batch = 0, c->batchLen = c->ifLen = 0;
    strcpy(c->fmt, "mdy");
}

static const char *convert_to[] = { "CAST(", "lower(", "date(tsqlval(", "tsqlval(", "round(", "tsqlconvert(" };

/* CAST(x AS DECIMAL[(p, s)]) with b at its '(': the AS, else 0. */
static const char *cast_decimal(const char *b, const char *e)
{
    const char *close = token_end(b, e) - 1, *as = find(b + 1, close, "AS"), *t;
    return as < close && (kw(t = ws(as + 2, close), close, "decimal") || kw(t, close, "numeric")) ? as : 0;
}

/* The scale of DECIMAL(p, s) at t..e, SQL Server's 0 when not given. */
static void put_scale(rewrite_t *r, const char *t, const char *e)
{
    const char *s = find(t, e, "("), *c = s < e ? find(s + 1, token_end(s, e) - 1, ",") : e;
    PUT(r, ", ", t);
    if (c < token_end(s, e) - 1)
        COPY(r, ws(c + 1, e), token_end(ws(c + 1, e), e));
    else
        PUT(r, "0", t);
    PUT(r, ")", t);
}

/* Words that end a table's place in FROM ... JOIN ..., where its alias would stand. */
static int join_word(const char *p, const char *e)
{
    static const char *words[] = { "ON", "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "OUTER", "JOIN", "WHERE", "GROUP", "ORDER", "WITH", "UNION", "INTO", 0 };
    int i;
    for (i = 0; words[i]; i++)
        if (kw(p, e, words[i]))
            return 1;
    return 0;
}

/* The one table among the n so far of a join that has the column p..q, as SQL Server resolves an unqualified name in a join's ON
   (SQLite looks in every table of the FROM): its index, else -1; a subquery (name 0) is not looked into. */
static int column_table(sqlite3 *db, const char **name, const int *len, int n, const char *p, const char *q)
{
    char table[128], column[128];
    int i, found = -1;
    if (*p == '[')
        p++, q--;
    if (q - p >= (int)sizeof column)
        return -1;
    sqlite3_snprintf(sizeof column, column, "%.*s", (int)(q - p), p);
    for (i = 0; i < n; i++)
        if (name[i] && len[i] < (int)sizeof table)
        {
            sqlite3_snprintf(sizeof table, table, "%.*s", *name[i] == '[' ? len[i] - 2 : len[i], name[i] + (*name[i] == '['));
            if (sqlite3_table_column_metadata(db, 0, table, column, 0, 0, 0, 0, 0) == SQLITE_OK)
            {
                if (found >= 0)
                    return -1;
                found = i;
            }
        }
    return found;
}

static void rewrite(rewrite_t *r, const char *p, const char *e, int top)
{
    const char *q, *b, *x, *y, *s, *limit = 0, *limitEnd = 0, *prev = 0, *prevEnd = 0, *table[8], *alias[8];
    int stmt = 0, stmtOut = 0, insert = 0, values = 0, list = 0, item = 0, at, update = 0, cases = 0, tables = 0, expect = 0, on = 0;
    int tableLen[8], aliasLen[8], i;
    char buf[24];
    for (; p < e; p = q)
    {
        q = token_end(p, e);
        b = ws(q, e);
        if (top && stmt && !cases && is_new_statement(p, e, prev, prevEnd, insert, values, update))
        {   /* SELECT ... SELECT ..., INSERT ... VALUES (...) SELECT ...: statements with no separator between them */
            if (limit) { PUT(r, " LIMIT ", p); COPY(r, limit, limitEnd); limit = 0; }
            PUT(r, ";", p);
            stmt = insert = values = update = 0, r->tsql = 1;
        }
        at = r->n;
        if ((*p == '[' && q - p == 5 && !sqlite3_strnicmp(p, "[dbo]", 5) || kw(p, e, "dbo")) && q < e && *q == '.')
            q++, r->tsql = 1;   /* [dbo].Table, dbo.Table: the schema prefix is dropped */
        else if (*p == '[' && q - p == 20 && !sqlite3_strnicmp(p, "[Ghost_Organization]", 20) && e - q >= 12 && !sqlite3_strnicmp(q, ".[Hangfire].", 12))
            q += 12, r->tsql = 1; /* [Ghost_Organization].[Hangfire].Table: the scheduler's tables, stand-ins in the organization database these queries run on */
        else if ((x = nolock(p, e)) || kw(p, e, "WITH") && (x = nolock(b, e)))
            q = x, r->tsql = 1; /* WITH (NOLOCK), (NOLOCK): table hints are dropped */
        else if (*p == '(')
        {
            PUT(r, "(", p);
            rewrite(r, p + 1, q[-1] == ')' ? q - 1 : q, 0);
            if (q[-1] == ')')
                PUT(r, ")", q - 1);
        }
        else if (kw(p, e, "SELECT") && kw(b, e, "TOP") && isdigit((unsigned char)*(x = ws(b + 3, e))))
        {   /* SELECT TOP n ...: SELECT ... LIMIT n, at the end of the query */
            COPY(r, p, q);
            for (limit = x, limitEnd = x; limitEnd < e && isdigit((unsigned char)*limitEnd); limitEnd++);
            q = limitEnd, r->tsql = 1;
        }
        else if (kw(p, e, "CONVERT") && *b == '(')
        {   /* CONVERT(type, x[, style]): round(x, scale) for decimals, CAST(x AS REAL) for other fractions, AS TEXT for texts, with a style
               tsqlconvert(x, style), lower(x) for a uniqueidentifier, date(x) for a date, and a date given as text read in DATEFORMAT order */
            y = token_end(b, e) - 1;
            x = find(ws(b + 1, y), y, ",");
            b = ws(b + 1, y);
            s = find(x + 1, y, ",");
            i = kw(b, y, "uniqueidentifier") ? 1 : kw(b, y, "date") ? 2 : kw(b, y, "datetime") || kw(b, y, "smalldatetime") || kw(b, y, "datetime2") ? 3
                : kw(b, y, "decimal") || kw(b, y, "numeric") ? 4 : s < y && sqlite_type(b) && *sqlite_type(b) == 'T' ? 5 : 0;
            PUT(r, convert_to[i], p);
            rewrite(r, x + 1, s, 0);
            sqlite3_snprintf(sizeof buf, buf, ", '%s')", r->fmt);
            if (i == 0)
            {
                PUT(r, " AS ", y);
                if (sqlite_type(b))
                    PUT(r, sqlite_type(b), y);
                else
                    COPY(r, b, x);
            }
            else if (i == 2 || i == 3)
                PUT(r, buf, y);
            else if (i == 4)
                put_scale(r, b, x);
            else if (i == 5)
                PUT(r, ", ", s), COPY(r, s + 1, y);
            if (i != 3 && i != 4)
                PUT(r, ")", y);
            q = y + 1, r->tsql = 1;
        }
        else if (kw(p, e, "CAST") && *b == '(' && (y = cast_decimal(b, e)))
        {   /* CAST(x AS DECIMAL(p, s)): round(x, s), the value at the type's scale */
            PUT(r, "round(", p);
            rewrite(r, b + 1, y, 0);
            q = token_end(b, e);
            put_scale(r, ws(y + 2, q), q - 1);
            r->tsql = 1;
        }
        else if (kw(p, e, "FORMAT") && *b == '(')
            PUT(r, "tsqlformat", p), r->tsql = 1; /* FORMAT(date, 'dd.MM.yyyy'): tsqlformat below */
        else if (*p == '@' && var_of(r->c, p, (int)(q - p)))
            PUT(r, "tsql_var('", p), COPY(r, p, q), PUT(r, "')", q), r->tsql = 1; /* @v, a variable the batch declared: its value */
        else if (*p == '@' && r->wrap && *b == '=' && isdigit((unsigned char)*ws(b + 1, e)))
            PUT(r, "(", p), COPY(r, p, q), PUT(r, " + 0)", q); /* @p = 0: a text parameter compared with a number is read as a number */
        else if (r->wrap && on && (isalpha((unsigned char)*p) || *p == '[') && !(prev && *prev == '.') && !(q < e && *q == '.') && *b != '('
            && (i = column_table(r->db, table, tableLen, tables, p, q)) >= 0)
        {   /* ON ... AND IsDeleted = 0: the column of the one table so far in the join that has it */
            if (alias[i])
                COPY(r, alias[i], alias[i] + aliasLen[i]);
            else
                COPY(r, table[i], table[i] + tableLen[i]);
            PUT(r, ".", p), COPY(r, p, q);
        }
        else if (kw(p, e, "CAST") && *b == '(' && (y = cast_date(b, e)))
        {   /* CAST(x AS DATE): date(x), the day without its time */
            PUT(r, "date(", p);
            rewrite(r, b + 1, y, 0);
            q = token_end(b, e);
            PUT(r, ")", q - 1);
            r->tsql = 1;
        }
        else if ((kw(p, e, "DATEADD") || kw(p, e, "DATEDIFF")) && *b == '(')
        {   /* DATEADD(unit, n, d), DATEDIFF(unit, a, b): the unit, a bare word, becomes a text for the functions below */
            y = token_end(b, e) - 1;
            x = ws(b + 1, y);
            COPY(r, p, q);
            PUT(r, "('", x);
            COPY(r, x, token_end(x, y));
            PUT(r, "'", x);
            i = r->datearg, r->datearg = 1;
            rewrite(r, token_end(x, y), y, 0);
            r->datearg = i;
            PUT(r, ")", y);
            q = y + 1, r->tsql = 1;
        }
        else if (kw(p, e, "ISNULL") && *b == '(')
            PUT(r, "ifnull", p), r->tsql = 1; /* ISNULL(a, b): ifnull(a, b) */
        else if (kw(p, e, "DELETE") && !kw(b, e, "FROM"))
            COPY(r, p, q), PUT(r, " FROM", q), r->tsql = 1; /* DELETE Table WHERE ...: DELETE FROM Table WHERE ... */
        else if (kw(p, e, "SET") && kw(b, e, "DATEFORMAT"))
        {   /* SET DATEFORMAT dmy: kept for the dates given as text in the statement that follows */
            x = ws(b + 10, e);
            q = token_end(x, e);
            if (q - x == 3)
                for (y = x; y < q; y++)
                    r->fmt[y - x] = (char)tolower((unsigned char)*y);
            r->tsql = 1;
        }
        else if (r->wrap && (*p == '@' && (prev && (prevEnd - prev == 1 && strchr("=<>", *prev) || kw(prev, prevEnd, "BETWEEN") || kw(prev, prevEnd, "AND")) || b < e && strchr("<>", *b))
            || *p == '\'' && r->datearg))
        {   /* @p compared in a rewritten statement, or a text given to DATEADD or DATEDIFF ('1/1/1900'): a date given as text reads as
               SQL Server reads it (tsqlval below) */
            PUT(r, "tsqlval(", p);
            COPY(r, p, q);
            sqlite3_snprintf(sizeof buf, buf, ", '%s')", r->fmt);
            PUT(r, buf, q);
        }
        else if (*p == '+' && (prev && *prev == '\'' || b < e && *b == '\''))
            PUT(r, "||", p), r->tsql = 1; /* '%' + x + '%': + between texts joins them */
        else if (item && isword(*p) && *p != '@' && b + 1 < e && *b == '=' && b[1] != '=')
        {   /* SELECT name = expression: SELECT expression AS name */
            for (x = y = ws(b + 1, e); y < e && *y != ',' && !kw(y, e, "FROM") && !kw(y, e, "INTO"); y = token_end(y, e));
            rewrite(r, x, y, 0);
            PUT(r, " AS ", y);
            COPY(r, p, q);
            q = y, r->tsql = 1;
        }
        else if (r->wrap && item && isword(*p) && *p != '@' && *p != '#' && *q == '.' && (isword(q[1]) || q[1] == '[')
            && ((s = ws(y = token_end(q + 1, e), e)) == e || *s == ',' || kw(s, e, "FROM") || kw(s, e, "INTO")))
        {   /* SELECT T.Column, ...: named Column, as SQL Server names it for ORDER BY Column */
            COPY(r, p, y);
            PUT(r, " AS ", y);
            COPY(r, q + 1, y);
            q = y;
        }
        else if (top && kw(p, e, "INTO") && *b == '#' && kw(r->out + stmtOut, r->out + r->n, "SELECT"))
        {   /* SELECT ... INTO #table FROM ...: CREATE TEMP TABLE [#table] AS SELECT ... FROM ... */
            q = token_end(b, e);
            insert_at(r, stmtOut, x = sqlite3_mprintf("CREATE TEMP TABLE [%.*s] AS ", (int)(q - b), b));
            sqlite3_free((char *)x);
            r->tsql = 1;
        }
        else if (*p == '#' && q - p > 1)
            PUT(r, "[", p), COPY(r, p, q), PUT(r, "]", q), r->tsql = 1; /* #table: [#table], a temporary table's name */
        else if (kw(p, e, "STRING_SPLIT") && *b == '(')
        {   /* STRING_SPLIT(text, separator): the parts as the rows of a column value */
            y = token_end(b, e) - 1;
            x = find(b + 1, y, ",");
            PUT(r, "(SELECT value FROM json_each('[\"' || replace(", p);
            rewrite(r, b + 1, x, 0);
            PUT(r, ",", x);
            rewrite(r, x + 1, y, 0);
            PUT(r, ", '\",\"') || '\"]'))", y);
            q = y + 1, r->tsql = 1;
        }
        else
        {
            if (top && *p == ';')
            {
                if (limit) { PUT(r, " LIMIT ", p); COPY(r, limit, limitEnd); limit = 0; }
                stmt = insert = values = 0;
            }
            values |= top && kw(p, e, "VALUES");
            COPY(r, p, q);
        }
        if (!isspace((unsigned char)*p) && *p != ';' && !(*p == '-' && p[1] == '-') && !(*p == '/' && p[1] == '*') && at < r->n)
        {
            if (!stmt)
                stmt = 1, stmtOut = at, insert = kw(p, e, "INSERT"), update = kw(p, e, "UPDATE");
            cases += top && kw(p, e, "CASE") ? 1 : top && cases && kw(p, e, "END") ? -1 : 0;
            /* the tables so far of a FROM ... JOIN ..., with their aliases, and whether this is a join's ON */
            if (kw(p, e, "SELECT"))
                tables = expect = on = 0;
            else if (kw(p, e, "FROM") || kw(p, e, "JOIN"))
                expect = 1, on = 0;
            else if (expect == 1 && tables < 8 && *q != '.' && q[-1] != '.')
                table[tables] = *p == '(' ? 0 : p, tableLen[tables] = (int)(q - p), alias[tables++] = 0, expect = 2;
            else if (expect == 2 && !kw(p, e, "AS"))
            {
                if (isword(*p) && !join_word(p, e))
                    alias[tables - 1] = p, aliasLen[tables - 1] = (int)(q - p);
                expect = 0;
            }
            on = kw(p, e, "ON") || on && !join_word(p, e);
            item = list && *p == ',' || kw(p, e, "SELECT");
            list = item || list && !kw(p, e, "FROM") && !kw(p, e, "INTO");
            prev = p, prevEnd = q;
        }
    }
    if (limit)
    {
        PUT(r, " LIMIT ", e);
        COPY(r, limit, limitEnd);
    }
}

/* The batch state of a connection (open_db below keeps one for each). */
static conn_t *conn_of(sqlite3 *db)
{
    conn_t *c;
    sqlite3_mutex_enter(sqlite3_mutex_alloc(SQLITE_MUTEX_STATIC_APP1));
    for (c = conns; c && c->db != db; c = c->next);
    sqlite3_mutex_leave(sqlite3_mutex_alloc(SQLITE_MUTEX_STATIC_APP1));
    return c;
}

/* Where T-SQL's flow goes on from p: BEGIN, END and BEGIN TRY pass; after an IF's condition (c->ifLen) the part that ?if did not choose
   is skipped, with the ELSE before the other part; an ELSE met after the part it follows is skipped with its statement or block, and so
   is a CATCH block met after its TRY block; SET DATEFORMAT is kept in c->fmt. BEGIN and END of SQLite's transactions stay. */
static const char *flow(conn_t *c, const char *p, const char *e)
{
    const char *q;
    var_t *v;
    for (;;)
    {
        q = next(token_end(p = next(p, e), e), e);
        if (c->ifLen && c->ifLen == e - p)
        {
            c->ifLen = 0;
            if (!(v = var_of(c, "?if", 3)) || !v->value || !sqlite3_value_int(v->value))
                p = kw(q = next(statement_end(p, e), e), e, "ELSE") ? q + 4 : q;
        }
        else if (kw(p, e, "END") && kw(q, e, "TRY"))
            p = statement_end(token_end(q, e), e);
        else if (kw(p, e, "BEGIN") && (kw(q, e, "TRY") || kw(q, e, "CATCH")) || kw(p, e, "END") && kw(q, e, "CATCH"))
            p = token_end(q, e);
        else if (kw(p, e, "BEGIN") && q < e && *q != ';' && !kw(q, e, "TRANSACTION") && !kw(q, e, "IMMEDIATE") && !kw(q, e, "DEFERRED")
            && !kw(q, e, "EXCLUSIVE") || kw(p, e, "END") && c->batch)
            p = token_end(p, e);
        else if (kw(p, e, "ELSE"))
            p = statement_end(p + 4, e);
        else if (kw(p, e, "SET") && kw(q, e, "DATEFORMAT") && (q = next(q + 10, e), token_end(q, e) - q == 3))
            for (p = q; p < q + 3; p++)
                c->fmt[p - q] = (char)tolower((unsigned char)*p);
        else
            return p;
    }
}

/* IF condition, DECLARE @v type [= value] and SET @v = value at p: a statement without a result set that keeps the value in the batch
   (tsql_set below); its end, else 0. */
static const char *set_statement(rewrite_t *r, const char *p, const char *e)
{
    const char *q = next(token_end(p, e), e), *x, *y, *end;
    var_t *v = 0;
    if (kw(p, e, "IF"))
    {
        for (end = q; end < e && !is_new_statement(end, e, 0, 0, 0, 0, 0); end = next(token_end(end, e), e));
        PUT(r, "INSERT INTO temp.tsql_sink SELECT 0 WHERE tsql_set('?if', CASE WHEN ", p);
        rewrite(r, q, end, 0);
        PUT(r, " THEN 1 ELSE 0 END)", end);
        r->c->ifLen = (int)(e - next(end, e));
        return end;
    }
    if (kw(p, e, "DECLARE") && *q == '@')
        v = declare(r->c, q, (int)(token_end(q, e) - q), x = next(token_end(q, e), e), e), x = next(token_end(x, e), e);
    else if (kw(p, e, "SET") && *q == '@' && (v = var_of(r->c, q, (int)(token_end(q, e) - q))))
        x = next(token_end(q, e), e);
    if (!v)
        return 0;
    x = *x == '(' && kw(p, e, "DECLARE") ? next(token_end(x, e), e) : x;
    end = statement_end(p, e);
    for (y = end; y > x && (isspace((unsigned char)y[-1]) || y[-1] == ';'); y--);
    PUT(r, "INSERT INTO temp.tsql_sink SELECT 0 WHERE tsql_set('", p);
    PUT(r, v->name, p);
    PUT(r, v->type ? "', CAST((" : "', ((", p);
    if (*x == '=')
        rewrite(r, x + 1, y, 0);
    else
        PUT(r, "NULL", x);
    PUT(r, v->type == 'i' ? ") AS INTEGER))" : v->type == 'r' ? ") AS REAL))" : v->type == 't' ? ") AS TEXT))" : ")))", y);
    return end;
}

/* Every statement of EF and of AdoHelper is prepared here; one in SQL Server's dialect is rewritten first (rewrite above), and the
   tail, where the next statement starts, is given in the original text. A T-SQL batch is prepared a statement at a time, each after
   the one before it has run: flow() skips what its IF, ELSE and TRY leave out, set_statement() keeps its variables and conditions, and
   a statement of a TRY block that SQLite refuses gives way to the CATCH block. EF's own SQLite SQL has none of these forms and passes
   as it is. */
int sqlite3_prepare_interop(sqlite3 *db, const char *sql, int nBytes, sqlite3_stmt **stmt, const char **tail, int *nRemain)
{
    rewrite_t r = { 0 };
    const char *end = sql + (nBytes < 0 ? (int)strlen(sql) : nBytes), *t, *p = sql, *set = 0;
    conn_t *c = conn_of(db);
    int rc, n = (int)(end - sql);
    if (c && c->batch && !(n < c->batchLen && !memcmp(c->batch + c->batchLen - n, sql, n)))
        end_batch(c);
    r.sql = sql, r.c = c, r.db = db;
    if (c)
        p = flow(c, sql, end);
    for (r.wrap = 0; r.wrap < 2 && (!r.wrap || r.tsql); r.wrap++)
    {
        r.n = 0;
        memcpy(r.fmt, c ? c->fmt : "mdy", 4);
        if (c && (set = set_statement(&r, p, end)))
            r.tsql = 1;
        else
            rewrite(&r, p, end, 1);
    }
    if (set && sqlite3_exec(db, "CREATE TEMP TABLE IF NOT EXISTS tsql_sink(x)", 0, 0, 0) == SQLITE_OK)
        rc = sqlite3_prepare_v2(db, r.out, r.n, stmt, &t), *tail = set;
    else if (!r.n && p > sql)
        *stmt = 0, *tail = end, rc = SQLITE_OK;
    else if (r.tsql || p > sql)
    {
        rc = sqlite3_prepare_v2(db, r.out, r.n, stmt, &t);
        *tail = (int)(t - r.out) < r.n ? sql + r.map[t - r.out] : end;
    }
    else
        rc = sqlite3_prepare_v2(db, sql, (int)(end - sql), stmt, tail);
    sqlite3_free(r.out);
    sqlite3_free(r.map);
    if (c && (r.tsql || p > sql))
    {   /* the batch goes on from here */
        sqlite3_free(c->batch);
        c->batch = sqlite3_malloc(n), c->batchLen = n;
        memcpy(c->batch, sql, n);
        if (rc != SQLITE_OK && (t = catch_block(p, end)))
            return c->ifLen = 0, sqlite3_prepare_interop(db, t, (int)(end - t), stmt, tail, nRemain);
    }
    *nRemain = (int)(end - *tail);
    return rc;
}

int sqlite3_table_column_metadata_interop(sqlite3 *db, const char *dbName, const char *table, const char *column,
    const char **dataType, const char **collSeq, int *notNull, int *primaryKey, int *autoInc, int *dtLen, int *csLen)
{
    int rc = sqlite3_table_column_metadata(db, dbName, table, column, dataType, collSeq, notNull, primaryKey, autoInc);
    *dtLen = rc == SQLITE_OK && *dataType ? (int)strlen(*dataType) : 0;
    *csLen = rc == SQLITE_OK && *collSeq ? (int)strlen(*collSeq) : 0;
    return rc;
}

/* last_rows_affected(): the rows changed by the connection's last INSERT, UPDATE or DELETE (the EF6 provider's SQL). */
static void last_rows_affected(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    sqlite3_result_int(ctx, sqlite3_changes(sqlite3_context_db_handle(ctx)));
}

/* charindex(needle, haystack[, start]): 1-based character position of needle in haystack from start, 0 when absent. */
static void charindex(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    const unsigned char *needle = sqlite3_value_text(argv[0]), *hay = sqlite3_value_text(argv[1]), *p, *found;
    int start = argc > 2 ? sqlite3_value_int(argv[2]) : 1, pos = 1;
    if (!needle || !hay)
        return;
    for (p = hay; *p && pos < start; p++)
        if ((p[1] & 0xC0) != 0x80)
            pos++;
    found = (unsigned char *)strstr((const char *)p, (const char *)needle);
    if (pos < start || !found)
    {
        sqlite3_result_int(ctx, 0);
        return;
    }
    for (; p < found; p++)
        if ((*p & 0xC0) != 0x80)
            pos++;
    sqlite3_result_int(ctx, pos);
}

/* TruncateTime(date): the date's day at midnight (the EF6 provider's SQL for DbFunctions.TruncateTime). */
static void truncate_time(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    const char *date = (const char *)sqlite3_value_text(argv[0]);
    char day[20];
    if (!date || strlen(date) < 10)
        return;
    memcpy(day, date, 10);
    strcpy(day + 10, " 00:00:00");
    sqlite3_result_text(ctx, day, -1, SQLITE_TRANSIENT);
}

/* SQL Server's date functions over the stored texts yyyy-mm-dd hh:mm:ss[.f]; a moment is seconds since 1970-01-01. */
typedef struct { int y, m, d, H, M; double S; } date_t;

static long days_from_civil(long y, long m, long d)
{
    long era, yoe, doy;
    y -= m <= 2;
    era = (y >= 0 ? y : y - 399) / 400;
    yoe = y - era * 400;
    doy = (153 * (m + (m > 2 ? -3 : 9)) + 2) / 5 + d - 1;
    return era * 146097 + yoe * 365 + yoe / 4 - yoe / 100 + doy - 719468;
}

static long days_in_month(long y, long m) { return days_from_civil(y + m / 12, m % 12 + 1, 1) - days_from_civil(y, m, 1); }

static double moment(const date_t *t) { return days_from_civil(t->y, t->m, t->d) * 86400.0 + t->H * 3600 + t->M * 60 + t->S; }

/* The date and time of a moment. */
static void civil(double when, date_t *t)
{
    long z = (long)floor(when / 86400) + 719468, s = (long)(when - floor(when / 86400) * 86400);
    long era = (z >= 0 ? z : z - 146096) / 146097, doe = z - era * 146097;
    long yoe = (doe - doe / 1460 + doe / 36524 - doe / 146096) / 365, doy = doe - (365 * yoe + yoe / 4 - yoe / 100), mp = (5 * doy + 2) / 153;
    t->m = (int)(mp < 10 ? mp + 3 : mp - 9);
    t->y = (int)(yoe + era * 400 + (t->m <= 2)), t->d = (int)(doy - (153 * mp + 2) / 5 + 1), t->H = (int)(s / 3600), t->M = (int)(s / 60 % 60), t->S = (double)(s % 60);
}

/* A stored date yyyy-mm-dd[ hh:mm:ss], or a number, SQL Server's days since 1900-01-01 (the date 0). */
static int date_of(sqlite3_value *v, date_t *t)
{
    const char *s = (const char *)sqlite3_value_text(v);
    memset(t, 0, sizeof *t);
    if (sqlite3_value_type(v) == SQLITE_INTEGER || sqlite3_value_type(v) == SQLITE_FLOAT)
        return civil((days_from_civil(1900, 1, 1) + sqlite3_value_double(v)) * 86400, t), 1;
    return s && sscanf(s, "%d-%d-%d%*[ T]%d:%d:%lf", &t->y, &t->m, &t->d, &t->H, &t->M, &t->S) >= 3;
}

static void result_moment(sqlite3_context *ctx, double when)
{
    date_t t;
    char text[32];
    civil(when, &t);
    sqlite3_snprintf(sizeof text, text, "%04d-%02d-%02d %02d:%02d:%02d", t.y, t.m, t.d, t.H, t.M, (int)t.S);
    sqlite3_result_text(ctx, text, -1, SQLITE_TRANSIENT);
}

/* The unit of DATEADD and DATEDIFF by its SQL Server names: 0 year, 1 month, 2 day, 3 hour, 4 minute, 5 second; -1 unknown. */
static int unit_of(sqlite3_value *v)
{
    static const char *names[] = { "year", "yy", "yyyy", "month", "mm", "m", "day", "dd", "d", "hour", "hh", "minute", "mi", "n", "second", "ss", "s", 0 };
    const char *u = (const char *)sqlite3_value_text(v);
    int i;
    for (i = 0; u && names[i]; i++)
        if (!sqlite3_stricmp(u, names[i]))
            return i < 3 ? 0 : i < 6 ? 1 : i < 9 ? 2 : i < 11 ? 3 : i < 14 ? 4 : 5;
    return -1;
}
static const double unit_seconds[] = { 0, 0, 86400, 3600, 60, 1 };

/* getdate(): the local date and time now. */
static void getdate(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    time_t now = time(0);
    struct tm tm;
    char text[20];
    strftime(text, sizeof text, "%Y-%m-%d %H:%M:%S", localtime_r(&now, &tm));
    sqlite3_result_text(ctx, text, -1, SQLITE_TRANSIENT);
}

/* dateadd(unit, n, date): n units later; a month or year added keeps the day, at most the month's last. */
static void dateadd(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    date_t t;
    int unit = unit_of(argv[0]);
    long n = (long)sqlite3_value_int64(argv[1]), months;
    if (unit < 0 || !date_of(argv[2], &t))
        return;
    if (unit < 2)
    {
        months = t.y * 12L + t.m - 1 + n * (unit ? 1 : 12);
        t.y = (int)(months / 12), t.m = (int)(months % 12 + 1);
        if (t.d > days_in_month(t.y, t.m))
            t.d = (int)days_in_month(t.y, t.m);
    }
    result_moment(ctx, moment(&t) + (unit < 2 ? 0 : n * unit_seconds[unit]));
}

/* datediff(unit, a, b): the unit boundaries crossed from a to b, as SQL Server counts them. */
static void datediff(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    date_t a, b;
    int unit = unit_of(argv[0]);
    if (unit < 0 || !date_of(argv[1], &a) || !date_of(argv[2], &b))
        return;
    if (unit < 2)
        sqlite3_result_int64(ctx, (b.y - a.y) * (unit ? 12 : 1) + (unit ? b.m - a.m : 0));
    else
        sqlite3_result_int64(ctx, (sqlite3_int64)(floor(moment(&b) / unit_seconds[unit]) - floor(moment(&a) / unit_seconds[unit])));
}

/* year(date), month(date): the registered user data picks the part. */
static void date_part(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    date_t t;
    if (date_of(argv[0], &t))
        sqlite3_result_int(ctx, sqlite3_user_data(ctx) ? t.m : t.y);
}

/* tsqlval(value, dateformat): a text in a culture's date form (13.12.2026 10:00:00, 12/13/2026 10:00:00 AM) is read in the order of
   SET DATEFORMAT (mdy unless set) and given as yyyy-mm-dd hh:mm:ss, as SQL Server converts a text compared with a date; other values pass. */
static void tsqlval(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    const char *s = (const char *)sqlite3_value_text(argv[0]), *f = (const char *)sqlite3_value_text(argv[1]);
    int v[3], n = 0, i, H = 0, M = 0, S = 0;
    date_t t = { 0 };
    char sep[2];
    if (sqlite3_value_type(argv[0]) != SQLITE_TEXT || !isdigit((unsigned char)*s) || strspn(s, "0123456789") > 2 || !f || strlen(f) != 3
        || sscanf(s, "%d%1[./-]%d%*1[./-]%d%n", &v[0], sep, &v[1], &v[2], &n) < 4 || s[n + strspn(s + n, " 0123456789:.APMapm")])
    {
        sqlite3_result_value(ctx, argv[0]);
        return;
    }
    sscanf(s + n, "%d:%d:%d", &H, &M, &S);
    H += strpbrk(s + n, "Pp") && H < 12 ? 12 : strpbrk(s + n, "Aa") && H == 12 ? -12 : 0;
    for (i = 0; i < 3; i++)
        *(f[i] == 'd' ? &t.d : f[i] == 'm' ? &t.m : &t.y) = v[i];
    t.y += t.y >= 100 ? 0 : t.y < 50 ? 2000 : 1900;
    if (t.m < 1 || t.m > 12 || t.d < 1 || t.d > days_in_month(t.y, t.m))
    {
        sqlite3_result_error(ctx, "Conversion failed when converting date and/or time from character string.", -1);
        return;
    }
    t.H = H, t.M = M, t.S = S;
    result_moment(ctx, moment(&t));
}

/* tsqlformat(date, pattern): FORMAT's text of a date for the pattern's yyyy, yy, MM, dd, HH, mm and ss; other characters stay. */
static void tsqlformat(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    static const char *parts[] = { "yyyy", "yy", "MM", "dd", "HH", "mm", "ss", 0 };
    const char *f = (const char *)sqlite3_value_text(argv[1]);
    char text[64];
    int n = 0, i, v;
    date_t t;
    if (!f || !date_of(argv[0], &t))
        return;
    while (*f && n < (int)sizeof text - 5)
    {
        for (i = 0; parts[i] && strncmp(f, parts[i], strlen(parts[i])); i++);
        if (!parts[i])
        {
            text[n++] = *f++;
            continue;
        }
        v = (int[]){ t.y, t.y % 100, t.m, t.d, t.H, t.M, (int)t.S }[i];
        n += sqlite3_snprintf(6, text + n, i ? "%02d" : "%04d", v) ? (int)strlen(text + n) : 0;
        f += strlen(parts[i]);
    }
    sqlite3_result_text(ctx, text, n, SQLITE_TRANSIENT);
}

/* tsqlconvert(x, style): CONVERT's text of a stored date in a style (104 dd.mm.yyyy, 108 hh:mi:ss, 111 yyyy/mm/dd, 103 dd/mm/yyyy,
   120 yyyy-mm-dd hh:mi:ss); another value, which a style does not change, as text. */
static void tsqlconvert(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    const char *s = (const char *)sqlite3_value_text(argv[0]);
    char text[32];
    int style = sqlite3_value_int(argv[1]);
    date_t t;
    if (sqlite3_value_type(argv[0]) != SQLITE_TEXT || strspn(s, "0123456789") != 4 || !date_of(argv[0], &t)
        || style != 104 && style != 108 && style != 111 && style != 103 && style != 120)
    {
        if (s)
            sqlite3_result_text(ctx, s, -1, SQLITE_TRANSIENT);
        return;
    }
    if (style == 104 || style == 103)
        sqlite3_snprintf(sizeof text, text, style == 104 ? "%02d.%02d.%04d" : "%02d/%02d/%04d", t.d, t.m, t.y);
    else if (style == 111)
        sqlite3_snprintf(sizeof text, text, "%04d/%02d/%02d", t.y, t.m, t.d);
    else if (style == 108)
        sqlite3_snprintf(sizeof text, text, "%02d:%02d:%02d", t.H, t.M, (int)t.S);
    else
        sqlite3_snprintf(sizeof text, text, "%04d-%02d-%02d %02d:%02d:%02d", t.y, t.m, t.d, t.H, t.M, (int)t.S);
    sqlite3_result_text(ctx, text, -1, SQLITE_TRANSIENT);
}

/* tsql_set(name, value): keeps the value of a variable of the batch, or of ?if, and gives 0; tsql_var(name): the value kept. */
static void tsql_set(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    conn_t *c = sqlite3_user_data(ctx);
    const char *name = (const char *)sqlite3_value_text(argv[0]);
    var_t *v = var_of(c, name, (int)strlen(name));
    if (!v)
        v = declare(c, name, (int)strlen(name), 0, 0);
    sqlite3_value_free(v->value);
    v->value = sqlite3_value_dup(argv[1]);
    sqlite3_result_int(ctx, 0);
}

static void tsql_var(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    const char *name = (const char *)sqlite3_value_text(argv[0]);
    var_t *v = var_of(sqlite3_user_data(ctx), name, (int)strlen(name));
    if (v && v->value)
        sqlite3_result_value(ctx, v->value);
}

/* A connection's batch state, kept from its opening to its closing. */
static void end_conn(sqlite3 *db)
{
    conn_t **p, *c = 0;
    sqlite3_mutex_enter(sqlite3_mutex_alloc(SQLITE_MUTEX_STATIC_APP1));
    for (p = &conns; *p && (*p)->db != db; p = &(*p)->next);
    if (*p)
        c = *p, *p = c->next;
    sqlite3_mutex_leave(sqlite3_mutex_alloc(SQLITE_MUTEX_STATIC_APP1));
    if (c)
        end_batch(c), sqlite3_free(c);
}

/* extFuncs bit 1: register the extension functions (cleared by the NoExtensionFunctions connection flag). */
static int open_db(const char *fileName, const char *vfs, int flags, int extFuncs, sqlite3 **db, int utf16)
{
    conn_t *c;
    int rc = sqlite3_open_v2(fileName, db, flags, vfs);
    if (rc == SQLITE_OK && utf16)
        rc = sqlite3_exec(*db, "PRAGMA encoding = 'UTF-16'", 0, 0, 0);
    if (rc == SQLITE_OK && (extFuncs & 1))
    {
        sqlite3_create_function(*db, "last_rows_affected", 0, SQLITE_UTF8, 0, last_rows_affected, 0, 0);
        sqlite3_create_function(*db, "charindex", 2, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, charindex, 0, 0);
        sqlite3_create_function(*db, "charindex", 3, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, charindex, 0, 0);
        sqlite3_create_function(*db, "TruncateTime", 1, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, truncate_time, 0, 0);
        sqlite3_create_function(*db, "getdate", 0, SQLITE_UTF8, 0, getdate, 0, 0);
        sqlite3_create_function(*db, "dateadd", 3, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, dateadd, 0, 0);
        sqlite3_create_function(*db, "datediff", 3, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, datediff, 0, 0);
        sqlite3_create_function(*db, "year", 1, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, date_part, 0, 0);
        sqlite3_create_function(*db, "month", 1, SQLITE_UTF8 | SQLITE_DETERMINISTIC, (void *)1, date_part, 0, 0);
        sqlite3_create_function(*db, "tsqlval", 2, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, tsqlval, 0, 0);
        sqlite3_create_function(*db, "tsqlformat", 2, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, tsqlformat, 0, 0);
        sqlite3_create_function(*db, "tsqlconvert", 2, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, tsqlconvert, 0, 0);
        if ((c = sqlite3_malloc(sizeof *c)))
        {
            memset(c, 0, sizeof *c);
            c->db = *db;
            strcpy(c->fmt, "mdy");
            sqlite3_create_function(*db, "tsql_set", 2, SQLITE_UTF8, c, tsql_set, 0, 0);
            sqlite3_create_function(*db, "tsql_var", 1, SQLITE_UTF8, c, tsql_var, 0, 0);
            sqlite3_mutex_enter(sqlite3_mutex_alloc(SQLITE_MUTEX_STATIC_APP1));
            c->next = conns, conns = c;
            sqlite3_mutex_leave(sqlite3_mutex_alloc(SQLITE_MUTEX_STATIC_APP1));
        }
    }
    if (rc != SQLITE_OK)
    {
        sqlite3_close_v2(*db);
        *db = 0;
    }
    return rc;
}

int sqlite3_open_interop(const char *fileName, const char *vfs, int flags, int extFuncs, sqlite3 **db)
{
    return open_db(fileName, vfs, flags, extFuncs, db, 0);
}

int sqlite3_open16_interop(const char *fileName, const char *vfs, int flags, int extFuncs, sqlite3 **db)
{
    return open_db(fileName, vfs, flags, extFuncs, db, 1);
}
