/* downloader: DownloadFile(server, url, file, init, progress, complete), as ComponentDownloadForm
 * declares it. HTTP GET of http://server/url ("host" or "host:port") into file; init(total, step)
 * once the size is known, progress(step) for each step received, complete() at the end (also
 * after a failure, so the waiting form closes). Returns 0 on success, non-zero on failure. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <netdb.h>
#include <sys/socket.h>

typedef void (*InitializeDownloadHandler)(unsigned int uProgress, unsigned int uStep);
typedef void (*ProgressHandler)(unsigned int uStep);
typedef void (*CompleteHandler)(void);

static int Connect(const char *server)
{
	char host[256], *port = "80", *colon;
	struct addrinfo hints, *res, *ai;
	int s = -1;

	snprintf(host, sizeof host, "%s", server);
	if ((colon = strchr(host, ':')) != NULL) { *colon = 0; port = colon + 1; }
	memset(&hints, 0, sizeof hints);
	hints.ai_socktype = SOCK_STREAM;
	if (getaddrinfo(host, port, &hints, &res) != 0) return -1;
	for (ai = res; ai != NULL; ai = ai->ai_next) {
		s = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
		if (s >= 0 && connect(s, ai->ai_addr, ai->ai_addrlen) == 0) break;
		if (s >= 0) close(s);
		s = -1;
	}
	freeaddrinfo(res);
	return s;
}

static unsigned int Get(const char *server, const char *url, FILE *out,
	InitializeDownloadHandler init, ProgressHandler progress)
{
	char buf[4096], *body, *len;
	size_t have = 0;
	ssize_t n;
	unsigned int total = 0, step, done = 0, stepped = 0;
	int status = 0, s = Connect(server);

	if (s < 0) return 1;
	n = snprintf(buf, sizeof buf, "GET /%s HTTP/1.0\r\nHost: %s\r\nConnection: close\r\n\r\n",
		url[0] == '/' ? url + 1 : url, server);
	if (n >= (ssize_t)sizeof buf || send(s, buf, n, 0) != n) { close(s); return 2; }

	/* read the header */
	buf[0] = 0;
	while ((body = strstr(buf, "\r\n\r\n")) == NULL) {
		if (have + 1 >= sizeof buf || (n = recv(s, buf + have, sizeof buf - 1 - have, 0)) <= 0) { close(s); return 3; }
		have += n;
		buf[have] = 0;
	}
	*body = 0;
	body += 4;
	sscanf(buf, "HTTP/%*s %d", &status);
	if (status != 200) { close(s); return 4; }
	if ((len = strstr(buf, "Content-Length:")) != NULL || (len = strstr(buf, "content-length:")) != NULL)
		total = (unsigned int)strtoul(len + 15, NULL, 10);
	step = total / 100 > 0 ? total / 100 : 1;
	init(total, step);

	n = have - (body - buf);
	memmove(buf, body, n);
	do {
		if (n > 0 && fwrite(buf, 1, n, out) != (size_t)n) { close(s); return 5; }
		done += n;
		for (; stepped + step <= done && stepped < total; stepped += step) progress(step);
	} while ((n = recv(s, buf, sizeof buf, 0)) > 0);
	close(s);
	if (n < 0 || (total && done != total)) return 6;
	return 0;
}

unsigned int DownloadFile(const char *Server, const char *URL, const char *Filename,
	InitializeDownloadHandler init, ProgressHandler progress, CompleteHandler complete)
{
	unsigned int result = 7;
	FILE *out = fopen(Filename, "wb");

	if (out != NULL) {
		result = Get(Server, URL, out, init, progress);
		if (fclose(out) != 0 && result == 0) result = 8;
	}
	complete();
	return result;
}
