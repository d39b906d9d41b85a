/* Stands in for msfl80.dll, the MetaStock file library (interface 8000), on Linux: the MSFL1_ and
   MSFL2_ entry points that 009/029 import, reading and writing MetaStock data folders.
   A folder holds MASTER (53-byte records) and EMASTER (192-byte records) listing the securities
   F1..F255, and one Fn.DAT a security: a header record, then 28-byte records of date, open, high,
   low, close, volume and open interest, each a 4-byte Microsoft Binary Format float (dates as
   YYYMMDD, the year less 1900). Fn.DOP names the fields. No registration key is asked for.
   This stand-in keeps the most recent adjustment date of a security in EMASTER bytes 184-187. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <sys/stat.h>
#include <unistd.h>

#define ERR_DIR_DOES_NOT_EXIST (-373)
#define ERR_DIR_NOT_OPEN (-370)
#define ERR_TOO_MANY_DIRS_OPEN (-369)
#define ERR_DIR_IS_READ_ONLY (-361)
#define ERR_ALREADY_INITIALIZED (-399)
#define ERR_DLL_INCOMPATIBLE (-391)
#define ERR_SECURITY_NOT_LOCKED (-320)
#define ERR_END_OF_FILE (-300)
#define ERR_ERROR_WRITING_FILE (-297)
#define ERR_INVALID_SYMBOL (-224)
#define ERR_DUPLICATE_SECURITY (-198)
#define ERR_SECURITY_NOT_FOUND (-191)
#define ERR_TOO_MANY_SECURITIES (-190)
#define ERR_INVALID_SECURITY_HANDLE (-167)
#define ERR_DATA_RECORD_NOT_FOUND (-148)
#define ERR_DATE_AFTER_LAST_REC (-146)
#define ERR_DATE_BEFORE_FIRST_REC (-145)
#define ERR_RECORD_OUT_OF_RANGE (-143)
#define MSG_NOT_A_METASTOCK_DIR 1
#define MSG_BUILT_METASTOCK_DIR 3
#define MSG_NOT_AN_EXACT_MATCH 25
#define MSG_MORE_RECORDS_IN_RANGE 53

#define FIND_CLOSEST_PREV 0
#define FIND_CLOSEST_NEXT 1
#define FIND_EXACT_MATCH 2
#define FIND_USE_CURRENT_POS 3
#define DIR_CREATE 0x01
#define DIR_BUILD_MS_FILES 0x02
#define DIR_READ_ONLY 0x80
#define LOCK_PREV_WRITE_LOCK 0x10
#define MAX_DIRS 125
#define MAX_FILES 255
#define REC_SIZE 28

/* The library's structures, laid out as the callers' declarations marshal them. */
typedef struct {
    int32_t dwTotalSize; void *hSecurity; char szName[46]; char szSymbol[15]; int8_t cPeriodicity;
    int16_t wInterval; int32_t bComposite; int32_t bFlagged; uint8_t ucDisplayUnits; char szCompSymbol[15];
    int8_t cCompOperator; float fCompFactor1, fCompFactor2; int32_t lFirstDate, lLastDate, lFirstTime,
    lLastTime, lStartTime, lEndTime, lCollectionDate, lMostRecentAdjDate; float fMostRecentAdjRatio;
    int16_t wDataAvailable;
} SecurityInfo;

typedef struct {
    int32_t dwTotalSize; int8_t cDirNumber; char szSymbol[15]; int8_t cPeriodicity; int32_t wInterval;
    int32_t bComposite; char szCompSymbol[15]; int8_t cCompOperator;
} SecurityIdentifier;

typedef struct {
    int32_t dwTotalSize; char szNewName[46]; char szNewSymbol[15]; int32_t lNewFirstDate, lNewStartTime,
    lNewEndTime, bNewFlagged; uint8_t ucNewDisplayUnits; float fNewCompFactor1, fNewCompFactor2;
    int32_t lNewMostRecentAdjDate; float fNewMostRecentAdjRatio; int32_t bUpdateName, bUpdateSymbol,
    bUpdateFirstDate, bUpdateStartTime, bUpdateEndTime, bUpdateFlagged, bUpdateDisplayUnits,
    bUpdateCompFactor1, bUpdateCompFactor2, bUpdateAdjDate, bUpdateAdjRatio;
} SecurityUpdate;

typedef struct {
    int32_t dwTotalSize; int8_t cCloseOperator, cHighOperator, cLowOperator, cOpenOperator, cOpenIntOperator,
    cVolumeOperator; float fCloseAdjValue, fHighAdjValue, fLowAdjValue, fOpenAdjValue, fOpenIntAdjValue,
    fVolumeAdjValue;
} AdjustPrice;

typedef struct {
    int32_t dwTotalSize, bExists, bInUse, bMetaStockDir; int16_t wDriveType; int32_t bOpen, bReadOnly,
    bUserInvalid; int8_t cDirNumber; int32_t dwNumOfSecurities;
} DirectoryStatus;

typedef struct { int32_t Date, Time; } DateTime;

typedef struct {
    int32_t lDate, lTime; float fOpen, fHigh, fLow, fClose, fVolume, fOpenInt; int16_t wDataAvailable;
} PriceRecord;

typedef struct {
    int fileno; char symbol[15]; char name[46]; char period; int adjdate; float adjratio;
    int cursor; int locked;
} Security;

typedef struct {
    int uses; int readonly; int built; char path[1024]; int count; Security secs[MAX_FILES];
} Directory;

static Directory dirs[MAX_DIRS + 1];
static int initialized;

/* ---- Microsoft Binary Format floats ---- */
static uint32_t to_mbf(float value)
{
    uint32_t ieee; memcpy(&ieee, &value, 4);
    if ((ieee & 0x7fffffff) == 0) return 0;
    uint32_t exp = ((ieee >> 23) & 0xff) + 2, sign = ieee >> 31;
    return (exp << 24) | (sign << 23) | (ieee & 0x7fffff);
}

static float from_mbf(uint32_t mbf)
{
    if ((mbf >> 24) == 0) return 0;
    uint32_t ieee = ((mbf >> 23) & 1) << 31 | (((mbf >> 24) - 2) & 0xff) << 23 | (mbf & 0x7fffff);
    float value; memcpy(&value, &ieee, 4); return value;
}

static void put_mbf(unsigned char *p, float value) { uint32_t m = to_mbf(value); memcpy(p, &m, 4); }
static float get_mbf(const unsigned char *p) { uint32_t m; memcpy(&m, p, 4); return from_mbf(m); }
static int to_ms_date(int yyyymmdd) { return yyyymmdd == 0 ? 0 : yyyymmdd - 19000000; }
static int from_ms_date(float f) { int d = (int)(f + 0.5f); return d == 0 ? 0 : d + 19000000; }

/* ---- files ---- */
static void file_path(char *out, const Directory *d, const char *name)
{
    snprintf(out, 1100, "%s/%s", d->path, name);
}

static void copy_field(char *to, const unsigned char *from, int n)
{
    memcpy(to, from, n); to[n] = 0;
    for (int i = n - 1; i >= 0 && (to[i] == ' ' || to[i] == 0); i--) to[i] = 0;
}

static void load_directory(Directory *d)
{
    char path[1100]; unsigned char rec[192];
    d->count = 0;
    file_path(path, d, "EMASTER");
    FILE *f = fopen(path, "rb");
    d->built = f != NULL;
    if (!f) return;
    fseek(f, 192, SEEK_SET);
    while (d->count < MAX_FILES && fread(rec, 1, 192, f) == 192) {
        Security *s = &d->secs[d->count++];
        memset(s, 0, sizeof *s);
        s->fileno = rec[2];
        copy_field(s->symbol, rec + 11, 14);
        copy_field(s->name, rec + 139, 45);
        s->period = rec[60] ? rec[60] : 'D';
        memcpy(&s->adjdate, rec + 184, 4);
    }
    fclose(f);
}

static int save_directory(Directory *d)
{
    char path[1100]; unsigned char head[192], rec[192];
    FILE *m, *e;
    file_path(path, d, "MASTER"); m = fopen(path, "wb");
    file_path(path, d, "EMASTER"); e = fopen(path, "wb");
    if (!m || !e) { if (m) fclose(m); if (e) fclose(e); return ERR_ERROR_WRITING_FILE; }
    int highest = 0;
    for (int i = 0; i < d->count; i++) if (d->secs[i].fileno > highest) highest = d->secs[i].fileno;
    memset(head, 0, sizeof head);
    head[0] = (unsigned char)d->count; head[2] = (unsigned char)highest;
    fwrite(head, 1, 53, m); fwrite(head, 1, 192, e);
    for (int i = 0; i < d->count; i++) {
        Security *s = &d->secs[i];
        PriceRecord first, last; int n = 0;
        extern int stub_first_last(Directory *, Security *, PriceRecord *, PriceRecord *, int *);
        stub_first_last(d, s, &first, &last, &n);
        memset(rec, ' ', 53);
        rec[0] = (unsigned char)s->fileno; rec[1] = 0x65; rec[2] = 0; rec[3] = REC_SIZE; rec[4] = 7;
        rec[5] = rec[6] = rec[23] = rec[24] = rec[52] = 0;
        memcpy(rec + 7, s->name, strlen(s->name) > 16 ? 16 : strlen(s->name));
        put_mbf(rec + 25, (float)to_ms_date(n ? first.lDate : 0));
        put_mbf(rec + 29, (float)to_ms_date(n ? last.lDate : 0));
        rec[33] = s->period; rec[34] = rec[35] = 0;
        memcpy(rec + 36, s->symbol, strlen(s->symbol));
        fwrite(rec, 1, 53, m);
        memset(rec, 0, 192);
        rec[0] = '6'; rec[1] = '6'; rec[2] = (unsigned char)s->fileno; rec[6] = 7; rec[60] = s->period;
        memcpy(rec + 11, s->symbol, strlen(s->symbol));
        memcpy(rec + 32, s->name, strlen(s->name) > 16 ? 16 : strlen(s->name));
        float fd = (float)to_ms_date(n ? first.lDate : 0), ld = (float)to_ms_date(n ? last.lDate : 0);
        int32_t fl = n ? first.lDate : 0;
        memcpy(rec + 64, &fd, 4); memcpy(rec + 72, &ld, 4); memcpy(rec + 126, &fl, 4);
        memcpy(rec + 139, s->name, strlen(s->name));
        memcpy(rec + 184, &s->adjdate, 4);
        fwrite(rec, 1, 192, e);
    }
    fclose(m); fclose(e);
    d->built = 1;
    return 0;
}

static void data_path(char *out, const Directory *d, const Security *s, const char *ext)
{
    char name[32]; snprintf(name, sizeof name, "F%d.%s", s->fileno, ext); file_path(out, d, name);
}

/* Reads all price records of a security; the caller frees them. */
static PriceRecord *read_records(Directory *d, Security *s, int *count)
{
    char path[1100]; unsigned char rec[REC_SIZE];
    data_path(path, d, s, "DAT");
    *count = 0;
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    int n = size > REC_SIZE ? (int)(size / REC_SIZE) - 1 : 0;
    PriceRecord *recs = calloc(n > 0 ? n : 1, sizeof(PriceRecord));
    fseek(f, REC_SIZE, SEEK_SET);
    for (int i = 0; i < n && fread(rec, 1, REC_SIZE, f) == REC_SIZE; i++) {
        PriceRecord *r = &recs[(*count)++];
        r->lDate = from_ms_date(get_mbf(rec));
        r->fOpen = get_mbf(rec + 4); r->fHigh = get_mbf(rec + 8); r->fLow = get_mbf(rec + 12);
        r->fClose = get_mbf(rec + 16); r->fVolume = get_mbf(rec + 20); r->fOpenInt = get_mbf(rec + 24);
        r->wDataAvailable = 0x7f;
    }
    fclose(f);
    return recs;
}

static int write_records(Directory *d, Security *s, const PriceRecord *recs, int count)
{
    char path[1100]; unsigned char rec[REC_SIZE];
    data_path(path, d, s, "DAT");
    FILE *f = fopen(path, "wb");
    if (!f) return ERR_ERROR_WRITING_FILE;
    memset(rec, 0, REC_SIZE);
    uint16_t last = (uint16_t)(count + 1);
    memcpy(rec + 2, &last, 2);
    fwrite(rec, 1, REC_SIZE, f);
    for (int i = 0; i < count; i++) {
        const PriceRecord *r = &recs[i];
        put_mbf(rec, (float)to_ms_date(r->lDate));
        put_mbf(rec + 4, r->fOpen); put_mbf(rec + 8, r->fHigh); put_mbf(rec + 12, r->fLow);
        put_mbf(rec + 16, r->fClose); put_mbf(rec + 20, r->fVolume); put_mbf(rec + 24, r->fOpenInt);
        fwrite(rec, 1, REC_SIZE, f);
    }
    fclose(f);
    return 0;
}

int stub_first_last(Directory *d, Security *s, PriceRecord *first, PriceRecord *last, int *count)
{
    PriceRecord *recs = read_records(d, s, count);
    if (*count > 0) { *first = recs[0]; *last = recs[*count - 1]; }
    free(recs);
    return 0;
}

/* ---- handles ---- */
static void *make_handle(int dir, const Security *s) { return (void *)(intptr_t)((dir << 16) | s->fileno); }

static Security *find_handle(void *h, Directory **dir, int *dirno)
{
    intptr_t v = (intptr_t)h;
    int dn = (int)(v >> 16), fileno = (int)(v & 0xffff);
    if (dn < 1 || dn > MAX_DIRS || !dirs[dn].uses) return NULL;
    for (int i = 0; i < dirs[dn].count; i++)
        if (dirs[dn].secs[i].fileno == fileno) {
            if (dir) *dir = &dirs[dn];
            if (dirno) *dirno = dn;
            return &dirs[dn].secs[i];
        }
    return NULL;
}

static void fill_info(int dn, Directory *d, Security *s, SecurityInfo *info)
{
    PriceRecord first, last; int n = 0;
    stub_first_last(d, s, &first, &last, &n);
    memset(info, 0, sizeof *info);
    info->dwTotalSize = 148;
    info->hSecurity = make_handle(dn, s);
    strncpy(info->szName, s->name, 45); strncpy(info->szSymbol, s->symbol, 14);
    info->cPeriodicity = s->period;
    info->lFirstDate = n ? first.lDate : 0; info->lLastDate = n ? last.lDate : 0;
    info->lMostRecentAdjDate = s->adjdate; info->fMostRecentAdjRatio = s->adjratio;
    info->wDataAvailable = 0x7f;
}

static int key_of(const DateTime *dt) { return dt->Date; }

/* Index of the record a date finds: exact, or the closest before or after; -1 when none. */
static int find_index(const PriceRecord *recs, int count, int date, int mode, int cursor, int *exact)
{
    *exact = 0;
    if (mode == FIND_USE_CURRENT_POS) return cursor < count ? cursor : -1;
    for (int i = 0; i < count; i++) if (recs[i].lDate == date) { *exact = 1; return i; }
    if (mode == FIND_CLOSEST_PREV) { for (int i = count - 1; i >= 0; i--) if (recs[i].lDate < date) return i; }
    if (mode == FIND_CLOSEST_NEXT) { for (int i = 0; i < count; i++) if (recs[i].lDate > date) return i; }
    return -1;
}

static int not_found(const PriceRecord *recs, int count, int date, int mode)
{
    if (mode == FIND_CLOSEST_PREV && (count == 0 || date < recs[0].lDate)) return ERR_DATE_BEFORE_FIRST_REC;
    if (mode == FIND_CLOSEST_NEXT && (count == 0 || date > recs[count - 1].lDate)) return ERR_DATE_AFTER_LAST_REC;
    return ERR_DATA_RECORD_NOT_FOUND;
}

#define SECURITY(h, d, dn, s) Directory *d = NULL; int dn = 0; Security *s = find_handle(h, &d, &dn); \
    if (!s) return ERR_INVALID_SECURITY_HANDLE;
#define LOCKED(s) if (!s->locked) return ERR_SECURITY_NOT_LOCKED;

/* ---- MSFL1 ---- */
int MSFL1_Initialize(const char *app, const char *user, int version)
{
    if (version != 8000) return ERR_DLL_INCOMPATIBLE;
    if (initialized) return ERR_ALREADY_INITIALIZED;
    initialized = 1;
    return 0;
}

int MSFL1_Shutdown(void) { initialized = 0; return 0; }
int MSFL1_GetMSFLState(void) { return initialized ? -399 : -400; }

int MSFL1_OpenDirectory(const char *dirpath, int8_t *dirno, int flags)
{
    char path[1024]; struct stat st;
    snprintf(path, sizeof path, "%s", dirpath);
    for (char *p = path; *p; p++) if (*p == '\\') *p = '/';
    size_t len = strlen(path);
    while (len > 1 && path[len - 1] == '/') path[--len] = 0;
    *dirno = 0;
    for (int i = 1; i <= MAX_DIRS; i++)
        if (dirs[i].uses && strcmp(dirs[i].path, path) == 0) { dirs[i].uses++; *dirno = (int8_t)i; return dirs[i].built ? 0 : MSG_NOT_A_METASTOCK_DIR; }
    if (stat(path, &st) != 0) {
        if (!(flags & DIR_CREATE) || mkdir(path, 0777) != 0) return ERR_DIR_DOES_NOT_EXIST;
    }
    int dn = 0;
    for (int i = 1; i <= MAX_DIRS && !dn; i++) if (!dirs[i].uses) dn = i;
    if (!dn) return ERR_TOO_MANY_DIRS_OPEN;
    Directory *d = &dirs[dn];
    memset(d, 0, sizeof *d);
    strcpy(d->path, path);
    d->uses = 1; d->readonly = (flags & DIR_READ_ONLY) != 0;
    load_directory(d);
    *dirno = (int8_t)dn;
    if (!d->built && (flags & DIR_BUILD_MS_FILES) && !d->readonly) { save_directory(d); return MSG_BUILT_METASTOCK_DIR; }
    return d->built ? 0 : MSG_NOT_A_METASTOCK_DIR;
}

int MSFL1_CloseDirectory(int8_t dirno)
{
    if (dirno < 1 || dirno > MAX_DIRS || !dirs[dirno].uses) return ERR_DIR_NOT_OPEN;
    if (--dirs[dirno].uses == 0) memset(&dirs[dirno], 0, sizeof dirs[dirno]);
    return 0;
}

int MSFL1_BuildMetaStockDirectory(int8_t dirno)
{
    if (dirno < 1 || dirno > MAX_DIRS || !dirs[dirno].uses) return ERR_DIR_NOT_OPEN;
    if (dirs[dirno].readonly) return ERR_DIR_IS_READ_ONLY;
    if (dirs[dirno].built) return 0;
    int r = save_directory(&dirs[dirno]);
    return r < 0 ? r : MSG_BUILT_METASTOCK_DIR;
}

int MSFL1_GetDataPath(int8_t dirno, char *path, int removeSlash) { return dirno >= 1 && dirno <= MAX_DIRS && dirs[dirno].uses ? 0 : ERR_DIR_NOT_OPEN; }

int MSFL1_GetDirectoryNumber(const char *path, int8_t *dirno)
{
    for (int i = 1; i <= MAX_DIRS; i++) if (dirs[i].uses && strcmp(dirs[i].path, path) == 0) { *dirno = (int8_t)i; return 0; }
    return ERR_DIR_NOT_OPEN;
}

int MSFL1_GetDirNumberFromHandle(void *h, int8_t *dirno) { SECURITY(h, d, dn, s) *dirno = (int8_t)dn; return 0; }

int MSFL1_GetDirectoryStatus(int8_t dirno, const char *path, DirectoryStatus *status)
{
    memset(status, 0, sizeof *status);
    status->dwTotalSize = 40;
    if (dirno < 1 || dirno > MAX_DIRS || !dirs[dirno].uses) return ERR_DIR_NOT_OPEN;
    Directory *d = &dirs[dirno];
    status->bExists = status->bInUse = status->bOpen = 1; status->bMetaStockDir = d->built;
    status->bReadOnly = d->readonly; status->cDirNumber = dirno; status->dwNumOfSecurities = d->count;
    status->wDriveType = 2;
    return 0;
}

char *MSFL1_GetErrorMessage(int err, char *message, int16_t max)
{
    if (max > 0) snprintf(message, max, "MetaStock file library error %d", err);
    return message;
}

int MSFL1_GetLastFailedLockInfo(const char *app, const char *user, uint32_t *users, uint32_t *type) { *users = 0; *type = 0; return 0; }
int MSFL1_GetLastFailedOpenDirInfo(const char *app, const char *user) { return 0; }

int MSFL1_GetSecurityCount(int8_t dirno, int32_t *count)
{
    if (dirno < 1 || dirno > MAX_DIRS || !dirs[dirno].uses) return ERR_DIR_NOT_OPEN;
    *count = dirs[dirno].count;
    return 0;
}

static int info_at(int dn, int index, SecurityInfo *info)
{
    if (dn < 1 || dn > MAX_DIRS || !dirs[dn].uses) return ERR_DIR_NOT_OPEN;
    if (index < 0 || index >= dirs[dn].count) return ERR_SECURITY_NOT_FOUND;
    fill_info(dn, &dirs[dn], &dirs[dn].secs[index], info);
    return 0;
}

int MSFL1_GetFirstSecurityInfo(int8_t dirno, SecurityInfo *info) { return info_at(dirno, 0, info); }
int MSFL1_GetLastSecurityInfo(int8_t dirno, SecurityInfo *info) { return dirno >= 1 && dirno <= MAX_DIRS ? info_at(dirno, dirs[dirno].count - 1, info) : ERR_DIR_NOT_OPEN; }

/* The security after (or before) the given one; a zero handle means the one info describes. */
static int step_info(void *h, SecurityInfo *info, int step)
{
    SECURITY(h ? h : info->hSecurity, d, dn, s)
    return info_at(dn, (int)(s - d->secs) + step, info);
}

int MSFL1_GetNextSecurityInfo(void *h, SecurityInfo *info) { return step_info(h, info, 1); }
int MSFL1_GetPrevSecurityInfo(void *h, SecurityInfo *info) { return step_info(h, info, -1); }
int MSFL1_GetSecurityInfo(void *h, SecurityInfo *info) { SECURITY(h, d, dn, s) fill_info(dn, d, s, info); return 0; }

int MSFL1_GetSecurityHandle(SecurityIdentifier *id, void **h)
{
    int dn = id->cDirNumber;
    if (dn < 1 || dn > MAX_DIRS || !dirs[dn].uses) return ERR_DIR_NOT_OPEN;
    for (int i = 0; i < dirs[dn].count; i++) {
        Security *s = &dirs[dn].secs[i];
        if (strcmp(s->symbol, id->szSymbol) == 0 && (id->cPeriodicity == 0 || id->cPeriodicity == s->period)) {
            *h = make_handle(dn, s);
            return 0;
        }
    }
    return ERR_SECURITY_NOT_FOUND;
}

int MSFL1_GetSecurityID(void *h, SecurityIdentifier *id)
{
    SECURITY(h, d, dn, s)
    memset(id, 0, sizeof *id);
    id->dwTotalSize = 44; id->cDirNumber = (int8_t)dn; id->cPeriodicity = s->period;
    strncpy(id->szSymbol, s->symbol, 14);
    return 0;
}

int MSFL1_GetSecurityLockedStatus(void *h, int32_t *status, uint32_t *type)
{
    SECURITY(h, d, dn, s)
    *status = s->locked ? 1 : 0; *type = (uint32_t)s->locked;
    return 0;
}

int MSFL1_LockSecurity(void *h, uint32_t type)
{
    SECURITY(h, d, dn, s)
    if (d->readonly && type != LOCK_PREV_WRITE_LOCK) return ERR_DIR_IS_READ_ONLY;
    s->locked = (int)type;
    return 0;
}

int MSFL1_UnlockSecurity(void *h) { SECURITY(h, d, dn, s) s->locked = 0; return 0; }

int MSFL1_GetDataRecordCount(void *h, int16_t *count)
{
    SECURITY(h, d, dn, s)
    int n; free(read_records(d, s, &n)); *count = (int16_t)n;
    return 0;
}

int MSFL1_GetRecordCountForDateRange(void *h, DateTime *first, DateTime *last, int16_t *count)
{
    SECURITY(h, d, dn, s)
    int n; PriceRecord *recs = read_records(d, s, &n);
    *count = 0;
    for (int i = 0; i < n; i++) if (recs[i].lDate >= key_of(first) && recs[i].lDate <= key_of(last)) (*count)++;
    free(recs);
    return 0;
}

int MSFL1_SeekBeginData(void *h) { SECURITY(h, d, dn, s) s->cursor = 0; return 0; }
int MSFL1_SeekEndData(void *h) { SECURITY(h, d, dn, s) int n; free(read_records(d, s, &n)); s->cursor = n; return 0; }

int MSFL1_GetCurrentDataPos(void *h, int32_t *recnum, DateTime *date)
{
    SECURITY(h, d, dn, s)
    int n; PriceRecord *recs = read_records(d, s, &n);
    *recnum = s->cursor + 1;
    date->Date = s->cursor < n ? recs[s->cursor].lDate : 0; date->Time = 0;
    free(recs);
    return s->cursor < n ? 0 : ERR_END_OF_FILE;
}

int MSFL1_ReadDataRec(void *h, PriceRecord *rec)
{
    SECURITY(h, d, dn, s) LOCKED(s)
    int n; PriceRecord *recs = read_records(d, s, &n);
    int r = ERR_END_OF_FILE;
    if (s->cursor < n) { *rec = recs[s->cursor++]; r = 0; }
    free(recs);
    return r;
}

int MSFL1_FindDataDate(void *h, DateTime *date, int32_t *recnum, int mode)
{
    SECURITY(h, d, dn, s) LOCKED(s)
    int n, exact; PriceRecord *recs = read_records(d, s, &n);
    int i = find_index(recs, n, key_of(date), mode, s->cursor, &exact);
    int r = i < 0 ? not_found(recs, n, key_of(date), mode) : exact ? 0 : MSG_NOT_AN_EXACT_MATCH;
    if (i >= 0) { s->cursor = i; *recnum = i + 1; date->Date = recs[i].lDate; date->Time = 0; }
    free(recs);
    return r;
}

int MSFL1_FindDataRec(void *h, int16_t recnum, DateTime *date)
{
    SECURITY(h, d, dn, s) LOCKED(s)
    int n; PriceRecord *recs = read_records(d, s, &n);
    int r = ERR_RECORD_OUT_OF_RANGE;
    if (recnum >= 1 && recnum <= n) { s->cursor = recnum - 1; date->Date = recs[recnum - 1].lDate; date->Time = 0; r = 0; }
    free(recs);
    return r;
}

/* Puts a record in date order, replacing one of the same date when overwrite is set. */
static int put_record(Directory *d, Security *s, const PriceRecord *rec, int overwrite)
{
    if (d->readonly) return ERR_DIR_IS_READ_ONLY;
    int n; PriceRecord *recs = read_records(d, s, &n);
    recs = realloc(recs, (n + 1) * sizeof(PriceRecord));
    int at = 0;
    while (at < n && recs[at].lDate < rec->lDate) at++;
    if (at < n && recs[at].lDate == rec->lDate && overwrite) recs[at] = *rec;
    else { memmove(recs + at + 1, recs + at, (n - at) * sizeof(PriceRecord)); recs[at] = *rec; n++; }
    int r = write_records(d, s, recs, n);
    s->cursor = at + 1;
    free(recs);
    return r;
}

int MSFL1_WriteDataRec(void *h, PriceRecord *rec) { SECURITY(h, d, dn, s) LOCKED(s) return put_record(d, s, rec, 1); }
int MSFL1_InsertDataRec(void *h, PriceRecord *rec) { SECURITY(h, d, dn, s) LOCKED(s) return put_record(d, s, rec, 0); }

int MSFL1_AddSecurity(int8_t dirno, SecurityInfo *info, void *where)
{
    if (dirno < 1 || dirno > MAX_DIRS || !dirs[dirno].uses) return ERR_DIR_NOT_OPEN;
    Directory *d = &dirs[dirno];
    if (d->readonly) return ERR_DIR_IS_READ_ONLY;
    if (info->szSymbol[0] == 0) return ERR_INVALID_SYMBOL;
    for (int i = 0; i < d->count; i++) if (strcmp(d->secs[i].symbol, info->szSymbol) == 0) return ERR_DUPLICATE_SECURITY;
    if (d->count >= MAX_FILES) return ERR_TOO_MANY_SECURITIES;
    int fileno = 1;
    for (int used = 1; used; ) {
        used = 0;
        for (int i = 0; i < d->count; i++) if (d->secs[i].fileno == fileno) { used = 1; fileno++; }
    }
    Security *s = &d->secs[d->count++];
    memset(s, 0, sizeof *s);
    s->fileno = fileno;
    strncpy(s->symbol, info->szSymbol, 14); strncpy(s->name, info->szName, 45);
    s->period = info->cPeriodicity ? info->cPeriodicity : 'D';
    char path[1100];
    data_path(path, d, s, "DOP");
    FILE *f = fopen(path, "w");
    if (f) { fputs("\"DATE\"\n\"OPEN\"\n\"HIGH\"\n\"LOW\"\n\"CLOSE\"\n\"VOLUME\"\n\"OI\"\n", f); fclose(f); }
    int r = write_records(d, s, NULL, 0);
    if (r == 0) r = save_directory(d);
    info->hSecurity = make_handle(dirno, s);
    return r;
}

int MSFL1_UpdateSecurity(void *h, SecurityUpdate *update)
{
    SECURITY(h, d, dn, s)
    if (d->readonly) return ERR_DIR_IS_READ_ONLY;
    if (update->bUpdateName) strncpy(s->name, update->szNewName, 45);
    if (update->bUpdateSymbol) strncpy(s->symbol, update->szNewSymbol, 14);
    if (update->bUpdateAdjDate) s->adjdate = update->lNewMostRecentAdjDate;
    if (update->bUpdateAdjRatio) s->adjratio = update->fNewMostRecentAdjRatio;
    return save_directory(d);
}

int MSFL1_DeleteSecurity(void *h, int32_t deleteComposites)
{
    SECURITY(h, d, dn, s)
    if (d->readonly) return ERR_DIR_IS_READ_ONLY;
    char path[1100];
    data_path(path, d, s, "DAT"); unlink(path);
    data_path(path, d, s, "DOP"); unlink(path);
    int at = (int)(s - d->secs);
    memmove(d->secs + at, d->secs + at + 1, (d->count - at - 1) * sizeof(Security));
    d->count--;
    return save_directory(d);
}

/* ---- MSFL2 ---- */
int MSFL2_GetSecurityHandles(int8_t dirno, uint32_t start, int32_t max, uint32_t *handles, int32_t *count)
{
    if (dirno < 1 || dirno > MAX_DIRS || !dirs[dirno].uses) return ERR_DIR_NOT_OPEN;
    *count = 0;
    for (int i = 0; i < dirs[dirno].count && *count < max && handles; i++)
        handles[(*count)++] = (uint32_t)(intptr_t)make_handle(dirno, &dirs[dirno].secs[i]);
    return 0;
}

int MSFL2_ReadDataRec(void *h, DateTime *date, PriceRecord *rec, int mode)
{
    SECURITY(h, d, dn, s) LOCKED(s)
    int n, exact; PriceRecord *recs = read_records(d, s, &n);
    int i = find_index(recs, n, key_of(date), mode, s->cursor, &exact);
    int r = i < 0 ? not_found(recs, n, key_of(date), mode) : exact ? 0 : MSG_NOT_AN_EXACT_MATCH;
    if (i >= 0) { *rec = recs[i]; s->cursor = i + 1; }
    free(recs);
    return r;
}

/* Reads up to *count records from the one the first date finds, not past the last date (0 = no limit). */
static int read_range(void *h, PriceRecord *out, DateTime *first, int lastDate, int16_t *count, int mode)
{
    SECURITY(h, d, dn, s) LOCKED(s)
    int n, exact; PriceRecord *recs = read_records(d, s, &n);
    int i = find_index(recs, n, key_of(first), mode, s->cursor, &exact);
    int max = *count, r = 0;
    *count = 0;
    if (i < 0) r = not_found(recs, n, key_of(first), mode);
    for (; i >= 0 && i < n && (lastDate == 0 || recs[i].lDate <= lastDate); i++) {
        if (*count >= max) { r = MSG_MORE_RECORDS_IN_RANGE; break; }
        out[(*count)++] = recs[i];
    }
    if (i >= 0) s->cursor = i;
    free(recs);
    return r;
}

int MSFL2_ReadMultipleRecs(void *h, PriceRecord *recs, DateTime *first, int16_t *count, int mode) { return read_range(h, recs, first, 0, count, mode); }
int MSFL2_ReadMultipleRecsByDates(void *h, PriceRecord *recs, DateTime *first, DateTime *last, int16_t *count, int mode) { return read_range(h, recs, first, key_of(last), count, mode); }

int MSFL2_ReadBackMultipleRecs(void *h, PriceRecord *out, DateTime *last, int16_t *count, int mode)
{
    SECURITY(h, d, dn, s) LOCKED(s)
    int n, exact; PriceRecord *recs = read_records(d, s, &n);
    int i = find_index(recs, n, key_of(last), mode, s->cursor, &exact);
    int r = 0, from = i - *count + 1;
    if (from < 0) from = 0;
    if (i < 0) { r = not_found(recs, n, key_of(last), mode); *count = 0; }
    else { *count = (int16_t)(i - from + 1); memcpy(out, recs + from, *count * sizeof(PriceRecord)); s->cursor = from; }
    free(recs);
    return r;
}

int MSFL2_WriteDataRec(void *h, PriceRecord *rec, int32_t overwrite) { SECURITY(h, d, dn, s) LOCKED(s) return put_record(d, s, rec, overwrite); }

static float adjust(float value, int8_t op, float by)
{
    switch (op) {
    case '*': return value * by;
    case '/': return by == 0 ? value : value / by;
    case '+': return value + by;
    case '-': return value - by;
    default: return value;
    }
}

int MSFL2_AdjustData(void *h, DateTime *start, DateTime *end, AdjustPrice *a)
{
    SECURITY(h, d, dn, s) LOCKED(s)
    if (d->readonly) return ERR_DIR_IS_READ_ONLY;
    int n; PriceRecord *recs = read_records(d, s, &n);
    for (int i = 0; i < n; i++) {
        PriceRecord *r = &recs[i];
        if (r->lDate < key_of(start) || r->lDate > key_of(end)) continue;
        r->fOpen = adjust(r->fOpen, a->cOpenOperator, a->fOpenAdjValue);
        r->fHigh = adjust(r->fHigh, a->cHighOperator, a->fHighAdjValue);
        r->fLow = adjust(r->fLow, a->cLowOperator, a->fLowAdjValue);
        r->fClose = adjust(r->fClose, a->cCloseOperator, a->fCloseAdjValue);
        r->fVolume = adjust(r->fVolume, a->cVolumeOperator, a->fVolumeAdjValue);
        r->fOpenInt = adjust(r->fOpenInt, a->cOpenIntOperator, a->fOpenIntAdjValue);
    }
    int result = write_records(d, s, recs, n);
    free(recs);
    return result;
}

int MSFL2_DeleteMultipleRecsByDates(void *h, DateTime *first, int firstMode, DateTime *last, int lastMode)
{
    SECURITY(h, d, dn, s) LOCKED(s)
    if (d->readonly) return ERR_DIR_IS_READ_ONLY;
    int n, kept = 0; PriceRecord *recs = read_records(d, s, &n);
    for (int i = 0; i < n; i++)
        if (recs[i].lDate < key_of(first) || recs[i].lDate > key_of(last)) recs[kept++] = recs[i];
    int r = write_records(d, s, recs, kept);
    free(recs);
    return r;
}

/* Copies the source's records into the target; mode 1 keeps the target's record of a date. */
int MSFL2_MergeData(void *source, void *target, int mode)
{
    SECURITY(source, sd, sdn, ss)
    SECURITY(target, td, tdn, ts)
    int n; PriceRecord *recs = read_records(sd, ss, &n);
    int r = 0;
    for (int i = 0; i < n && r >= 0; i++) r = put_record(td, ts, &recs[i], mode != 1);
    free(recs);
    return r;
}

static int by_symbol(const void *a, const void *b) { return strcmp(((const Security *)a)->symbol, ((const Security *)b)->symbol); }

int MSFL2_SortSecurities(void *first, void *last)
{
    SECURITY(first, d, dn, s)
    qsort(d->secs, d->count, sizeof(Security), by_symbol);
    return save_directory(d);
}
