/* Stand-in for Windows' shell32.dll: SHFileOperation copies, moves, renames and deletes files
 * without the shell's dialogs. pFrom and pTo are lists of ANSI names, each ended by a null, the
 * list by a second null; pTo names one destination (a folder, or the new name). Deleted files
 * are removed outright: there is no Recycle Bin here. Returns 0 when every file was handled. */
#include <libgen.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define FO_COPY 2
#define FO_DELETE 3

typedef struct {
	void *hwnd;
	unsigned int wFunc;
	const char *pFrom;
	const char *pTo;
	unsigned short fFlags;
	int fAnyOperationsAborted;
	void *hNameMappings;
	const void *lpszProgressTitle;
} SHFILEOPSTRUCT;

static int CopyOne(const char *strFrom, const char *strTo)
{
	char buf[65536];
	size_t n;
	FILE *in = fopen(strFrom, "rb"), *out;
	if (!in)
		return 1;
	out = fopen(strTo, "wb");
	if (!out) {
		fclose(in);
		return 1;
	}
	while ((n = fread(buf, 1, sizeof(buf), in)) > 0)
		fwrite(buf, 1, n, out);
	fclose(in);
	return fclose(out) != 0;
}

int SHFileOperation(SHFILEOPSTRUCT *op)
{
	const char *strFrom;
	int nFailed = 0;
	struct stat st;

	for (strFrom = op->pFrom; *strFrom; strFrom += strlen(strFrom) + 1) {
		char strTo[4096], strName[4096];
		if (op->wFunc == FO_DELETE) {
			nFailed += unlink(strFrom) != 0;
			continue;
		}
		/* A folder destination receives the file under its own name. */
		strncpy(strName, strFrom, sizeof(strName) - 1);
		strName[sizeof(strName) - 1] = 0;
		if (stat(op->pTo, &st) == 0 && S_ISDIR(st.st_mode))
			snprintf(strTo, sizeof(strTo), "%s/%s", op->pTo, basename(strName));
		else
			snprintf(strTo, sizeof(strTo), "%s", op->pTo);
		if (op->wFunc == FO_COPY)
			nFailed += CopyOne(strFrom, strTo);
		else if (rename(strFrom, strTo) != 0)
			nFailed += CopyOne(strFrom, strTo) || unlink(strFrom) != 0;
	}
	op->fAnyOperationsAborted = 0;
	return nFailed;
}
