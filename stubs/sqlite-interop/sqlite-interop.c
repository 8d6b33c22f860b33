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
int sqlite3_close_interop(sqlite3 *db) { return sqlite3_close_v2(db); }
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
typedef struct { char *out; int *map, n, cap, tsql, wrap; const char *sql; char fmt[4]; } rewrite_t;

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

/* Whether the word at p starts a statement of its own (T-SQL needs no separator), after a statement begun with INSERT or not. */
static int is_new_statement(const char *p, const char *e, const char *prev, const char *prevEnd, int insert, int values)
{
    if (kw(p, e, "SELECT"))
        return !(prev && (kw(prev, prevEnd, "UNION") || kw(prev, prevEnd, "ALL") || kw(prev, prevEnd, "EXCEPT") || kw(prev, prevEnd, "INTERSECT") || kw(prev, prevEnd, "AS")) || insert && !values);
    return kw(p, e, "INSERT") || kw(p, e, "UPDATE") || kw(p, e, "DELETE") || kw(p, e, "DROP");
}

static void rewrite(rewrite_t *r, const char *p, const char *e, int top)
{
    const char *q, *b, *x, *y, *limit = 0, *limitEnd = 0, *prev = 0, *prevEnd = 0;
    int stmt = 0, stmtOut = 0, insert = 0, values = 0, list = 0, item = 0, at;
    char buf[24];
    for (; p < e; p = q)
    {
        q = token_end(p, e);
        b = ws(q, e);
        if (top && stmt && is_new_statement(p, e, prev, prevEnd, insert, values))
        {   /* SELECT ... SELECT ..., INSERT ... VALUES (...) SELECT ...: statements with no separator between them */
            if (limit) { PUT(r, " LIMIT ", p); COPY(r, limit, limitEnd); limit = 0; }
            PUT(r, ";", p);
            stmt = insert = values = 0, r->tsql = 1;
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
        {   /* CONVERT(type, x[, style]): CAST(x AS REAL) for decimals, AS TEXT for texts, lower(x) for a uniqueidentifier, date(x) for a date */
            y = token_end(b, e) - 1;
            x = find(ws(b + 1, y), y, ",");
            b = ws(b + 1, y);
            PUT(r, kw(b, y, "uniqueidentifier") ? "lower(" : kw(b, y, "date") ? "date(" : "CAST(", p);
            rewrite(r, x + 1, find(x + 1, y, ","), 0);
            if (!kw(b, y, "uniqueidentifier") && !kw(b, y, "date"))
            {
                PUT(r, " AS ", y);
                if (sqlite_type(b))
                    PUT(r, sqlite_type(b), y);
                else
                    COPY(r, b, x);
            }
            PUT(r, ")", y);
            q = y + 1, r->tsql = 1;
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
            rewrite(r, token_end(x, y), y, 0);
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
        else if (kw(p, e, "IF") && kw(b, e, "EXISTS") && *(x = ws(b + 6, e)) == '(' && kw(b = ws(token_end(x, e), e), e, "BEGIN"))
        {   /* IF EXISTS (query) BEGIN statement END: the statement WHERE (its condition) AND EXISTS (query) */
            const char *end = find(b + 5, e, "END"), *where = find(b + 5, end, "WHERE");
            rewrite(r, b + 5, where < end ? where + 5 : end, 0);
            PUT(r, where < end ? " (" : " WHERE", end);
            rewrite(r, where < end ? where + 5 : end, end, 0);
            PUT(r, where < end ? ") AND EXISTS " : " EXISTS ", end);
            rewrite(r, x, token_end(x, e), 0);
            q = end < e ? end + 3 : e, r->tsql = 1;
        }
        else if (*p == '@' && r->wrap && prev && (prevEnd - prev == 1 && strchr("=<>", *prev) || kw(prev, prevEnd, "BETWEEN") || kw(prev, prevEnd, "AND")))
        {   /* @p compared in a rewritten statement: a date given as text reads as SQL Server reads it (tsqlval below) */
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
                stmt = 1, stmtOut = at, insert = kw(p, e, "INSERT");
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

/* Every statement of EF and of AdoHelper is prepared here; one in SQL Server's dialect is rewritten first (rewrite above), and the
   tail, where the next statement starts, is given in the original text. EF's own SQLite SQL has none of these forms and passes as it is. */
int sqlite3_prepare_interop(sqlite3 *db, const char *sql, int nBytes, sqlite3_stmt **stmt, const char **tail, int *nRemain)
{
    rewrite_t r = { 0 };
    const char *end = sql + (nBytes < 0 ? (int)strlen(sql) : nBytes), *t;
    int rc;
    r.sql = sql;
    for (r.wrap = 0; r.wrap < 2 && (!r.wrap || r.tsql); r.wrap++)
    {
        r.n = 0;
        strcpy(r.fmt, "mdy");
        rewrite(&r, sql, end, 1);
    }
    if (r.tsql)
    {
        rc = sqlite3_prepare_v2(db, r.out, r.n, stmt, &t);
        *tail = sql + ((int)(t - r.out) < r.n ? r.map[t - r.out] : (int)(end - sql));
    }
    else
        rc = sqlite3_prepare_v2(db, sql, (int)(end - sql), stmt, tail);
    *nRemain = (int)(end - *tail);
    sqlite3_free(r.out);
    sqlite3_free(r.map);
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

static int date_of(sqlite3_value *v, date_t *t)
{
    const char *s = (const char *)sqlite3_value_text(v);
    memset(t, 0, sizeof *t);
    return s && sscanf(s, "%d-%d-%d%*[ T]%d:%d:%lf", &t->y, &t->m, &t->d, &t->H, &t->M, &t->S) >= 3;
}

static double moment(const date_t *t) { return days_from_civil(t->y, t->m, t->d) * 86400.0 + t->H * 3600 + t->M * 60 + t->S; }

static void result_moment(sqlite3_context *ctx, double when)
{
    long z = (long)floor(when / 86400) + 719468, s = (long)(when - floor(when / 86400) * 86400);
    long era = (z >= 0 ? z : z - 146096) / 146097, doe = z - era * 146097;
    long yoe = (doe - doe / 1460 + doe / 36524 - doe / 146096) / 365, doy = doe - (365 * yoe + yoe / 4 - yoe / 100), mp = (5 * doy + 2) / 153;
    long m = mp < 10 ? mp + 3 : mp - 9;
    char text[32];
    sqlite3_snprintf(sizeof text, text, "%04ld-%02ld-%02ld %02ld:%02ld:%02ld", yoe + era * 400 + (m <= 2), m, doy - (153 * mp + 2) / 5 + 1, s / 3600, s / 60 % 60, s % 60);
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

/* extFuncs bit 1: register the extension functions (cleared by the NoExtensionFunctions connection flag). */
static int open_db(const char *fileName, const char *vfs, int flags, int extFuncs, sqlite3 **db, int utf16)
{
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
