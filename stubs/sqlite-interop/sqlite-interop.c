// Stand-in for the native SQLite.Interop library of System.Data.SQLite: the *_interop functions over Debian's libsqlite3.
#include <string.h>
#include <sqlite3.h>

/* UTF-8 texts: the pointer, and its length in bytes in *len. */
#define TEXT8(expr) { const char *s = (expr); *len = s ? (int)strlen(s) : 0; return s; }
/* UTF-16 texts: the pointer, and its length in bytes in *len. */
#define TEXT16(expr) { const unsigned short *s = (expr); int n = 0; if (s) while (s[n]) n++; *len = n * 2; return s; }

const char *sqlite3_bind_parameter_name_interop(sqlite3_stmt *stmt, int i, int *len) TEXT8(sqlite3_bind_parameter_name(stmt, i))
const char *sqlite3_column_name_interop(sqlite3_stmt *stmt, int i, int *len) TEXT8(sqlite3_column_name(stmt, i))
const void *sqlite3_column_name16_interop(sqlite3_stmt *stmt, int i, int *len) TEXT16(sqlite3_column_name16(stmt, i))
const char *sqlite3_column_decltype_interop(sqlite3_stmt *stmt, int i, int *len) TEXT8(sqlite3_column_decltype(stmt, i))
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

int sqlite3_prepare_interop(sqlite3 *db, const char *sql, int nBytes, sqlite3_stmt **stmt, const char **tail, int *nRemain)
{
    int rc;
    *tail = sql;
    rc = sqlite3_prepare_v2(db, sql, nBytes, stmt, tail);
    *nRemain = nBytes - (int)(*tail - sql);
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
