/*
 * Stand-in for the one Windows Kernel32 call that the jobs server makes, SetConsoleCtrlHandler,
 * so that the console start can be stopped on Linux under Mono: SIGHUP is delivered as
 * CTRL_CLOSE_EVENT (2) and SIGTERM as CTRL_SHUTDOWN_EVENT (6). The signal handler only writes
 * the event to a pipe; a thread of its own reads it and calls the handler.
 */
#include <pthread.h>
#include <signal.h>
#include <unistd.h>

typedef int (*handler_routine)(int ctrl_type);

static handler_routine handler;
static int events[2] = { -1, -1 };

static void on_signal(int signal_number)
{
	char ctrl_type = signal_number == SIGHUP ? 2 : 6;
	write(events[1], &ctrl_type, 1);
}

static void *deliver_events(void *unused)
{
	char ctrl_type;
	while (read(events[0], &ctrl_type, 1) == 1)
	{
		if (handler)
		{
			handler(ctrl_type);
		}
	}
	return 0;
}

int SetConsoleCtrlHandler(handler_routine routine, int add)
{
	pthread_t thread;
	if (!add)
	{
		if (handler == routine)
		{
			handler = 0;
		}
		return 1;
	}
	handler = routine;
	if (events[0] == -1)
	{
		if (pipe(events) != 0 || pthread_create(&thread, 0, deliver_events, 0) != 0)
		{
			return 0;
		}
		pthread_detach(thread);
		signal(SIGHUP, on_signal);
		signal(SIGTERM, on_signal);
	}
	return 1;
}
