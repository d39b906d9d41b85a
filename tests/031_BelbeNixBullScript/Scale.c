/* Test data: a small external function DLL, built with gcc into "External Function DLLs/Scale.dll" by
   BullScriptTests, with the entry points and structs 031 MsxDll and MsxFunction call and lay out.
   Its one function, Times(data array, number), gives each bar's value times the number. */
#include <string.h>

typedef struct { char copyright[100]; int nFuncs; int version; } DllDef;
typedef struct { char name[128]; char description[128]; int nArguments; } FuncDef;
typedef struct { int argType; char name[128]; int nCustomStrings; } ArgDef;
typedef struct { char text[128]; int id; } CustomString;
typedef struct { float *values; int first; int last; } InfoRec;
typedef struct { InfoRec *args[9]; int n; } DataArgs;
typedef struct { float args[9]; int n; } NumArgs;
typedef struct { InfoRec *info; char message[500]; } ResultRec;

int MSXInfo(DllDef *def)
{
    strcpy(def->copyright, "BelbeNix tests");
    def->nFuncs = 1;
    def->version = 1;
    return 1;
}

int MSXNthFunction(int function, FuncDef *def)
{
    strcpy(def->name, "Times");
    strcpy(def->description, "Each bar's value times a number");
    def->nArguments = 2;
    return 1;
}

int MSXNthArg(int function, int arg, ArgDef *def)
{
    def->argType = arg == 0 ? 0 : 1;   /* a data array, then a number */
    strcpy(def->name, arg == 0 ? "Data" : "Factor");
    def->nCustomStrings = 0;
    return 1;
}

int MSXNthCustomString(int function, int arg, int str, CustomString *def)
{
    return 0;
}

int Times(void *dataRec, DataArgs *data, NumArgs *numbers, void *strings, void *customs, ResultRec *result)
{
    InfoRec *in = data->args[0], *out = result->info;
    for (int i = in->first; i <= in->last; i++)
        out->values[i] = in->values[i] * numbers->args[0];
    out->first = in->first;
    out->last = in->last;
    return 1;
}
