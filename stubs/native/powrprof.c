/* Stand-in for Windows' powrprof.dll: prints what it was asked, never suspends the machine. */
#include <stdio.h>

int SetSuspendState(int hibernate, int forceCritical, int disableWakeEvent)
{
	printf("powrprof: SetSuspendState(hibernate=%d,forceCritical=%d,disableWakeEvent=%d)\n",
		hibernate, forceCritical, disableWakeEvent);
	fflush(stdout);
	return 1;
}

int IsPwrHibernateAllowed(void)
{
	return 1;
}

int IsPwrSuspendAllowed(void)
{
	return 1;
}
