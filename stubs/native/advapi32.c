/* Stand-in for Windows' advapi32.dll: the token calls Dashboard makes before ExitWindowsEx.
 * The token handle is the process handle; the one privilege asked for has its Windows LUID. */
#include <string.h>

int OpenProcessToken(void *process, int access, void **token)
{
	*token = process;
	return 1;
}

int LookupPrivilegeValue(const char *system, const char *name, long long *luid)
{
	if (!name || strcmp(name, "SeShutdownPrivilege") != 0)
		return 0;
	*luid = 19;
	return 1;
}

int AdjustTokenPrivileges(void *token, int disableAll, void *newState, int length, void *previous, void *returnLength)
{
	return token != 0;
}
