/* Stand-in for Windows' kernel32.dll: the entry point Dashboard calls. */

/* The current process's pseudo handle, as Windows gives it. */
void *GetCurrentProcess(void)
{
	return (void *)-1;
}
