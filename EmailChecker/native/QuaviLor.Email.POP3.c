/* QuaviLor.Email.POP3: the Email Checker's POP3 client (USER, PASS, STAT, LIST, RETR, DELE, QUIT).
 * GetNumberOfMessages returns the STAT count or -1 on any failure. ReceiveEmailWithDialog writes
 * every message to <temp>/ProspectReceive/receivedmail.xml in the XML of MailFolderSerializer
 * (an empty folder when the server cannot be reached or refuses the login). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>
#include <netdb.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/time.h>

typedef struct
{
	int fd;
	char in[4096];
	int nIn, nPos;
	char *line;
	int nLine;
} Pop3;

/* Reads one line without its CR LF into p->line; -1 when the connection ends or fails. */
static int ReadLine(Pop3 *p)
{
	int nLen = 0;
	for (;;)
	{
		if (p->nPos == p->nIn)
		{
			p->nIn = recv(p->fd, p->in, sizeof(p->in), 0);
			p->nPos = 0;
			if (p->nIn <= 0) { p->nIn = 0; return -1; }
		}
		char ch = p->in[p->nPos++];
		if (ch == '\n') break;
		if (nLen + 1 >= p->nLine)
		{
			p->nLine = p->nLine * 2 + 256;
			p->line = realloc(p->line, p->nLine);
		}
		p->line[nLen++] = ch;
	}
	if (nLen > 0 && p->line[nLen - 1] == '\r') nLen--;
	if (p->line == NULL) p->line = malloc(p->nLine = 256);
	p->line[nLen] = 0;
	return nLen;
}

/* Sends a command (when not NULL) and reads the reply line; 0 for +OK, -1 otherwise. */
static int Command(Pop3 *p, const char *strCmd, const char *strArg)
{
	if (strCmd != NULL)
	{
		char buf[1024];
		int n = snprintf(buf, sizeof(buf), "%s%s%s\r\n", strCmd, strArg ? " " : "", strArg ? strArg : "");
		if (n >= (int)sizeof(buf) || send(p->fd, buf, n, MSG_NOSIGNAL) != n) return -1;
	}
	if (ReadLine(p) < 0) return -1;
	return strncmp(p->line, "+OK", 3) == 0 ? 0 : -1;
}

static void Close(Pop3 *p)
{
	if (p->fd >= 0)
	{
		Command(p, "QUIT", NULL);
		close(p->fd);
	}
	free(p->line);
}

/* Connects and logs in; p->fd is -1 when the server cannot be reached. */
static int Open(Pop3 *p, const char *strUser, const char *strPass, const char *strHost, const char *strPort)
{
	struct addrinfo hints, *res, *ai;
	struct timeval tv = { 15, 0 };
	memset(p, 0, sizeof(*p));
	p->fd = -1;
	memset(&hints, 0, sizeof(hints));
	hints.ai_socktype = SOCK_STREAM;
	if (strHost == NULL || strPort == NULL || getaddrinfo(strHost, strPort, &hints, &res) != 0) return -1;
	for (ai = res; ai != NULL && p->fd < 0; ai = ai->ai_next)
	{
		p->fd = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
		if (p->fd < 0) continue;
		setsockopt(p->fd, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof(tv));
		setsockopt(p->fd, SOL_SOCKET, SO_SNDTIMEO, &tv, sizeof(tv));
		if (connect(p->fd, ai->ai_addr, ai->ai_addrlen) != 0) { close(p->fd); p->fd = -1; }
	}
	freeaddrinfo(res);
	if (p->fd < 0) return -1;
	if (Command(p, NULL, NULL) != 0 || Command(p, "USER", strUser) != 0 || Command(p, "PASS", strPass) != 0) return -1;
	return 0;
}

int GetNumberOfMessages(const char *Username, const char *Password, const char *Host, const char *Port)
{
	Pop3 p;
	int nMessages = -1;
	if (Open(&p, Username, Password, Host, Port) == 0 && Command(&p, "STAT", NULL) == 0)
		if (sscanf(p.line, "+OK %d", &nMessages) != 1) nMessages = -1;
	Close(&p);
	return nMessages;
}

/* Writes text as XML character data; control characters XML cannot hold are left out. */
static void WriteText(FILE *f, const char *s)
{
	for (; *s; s++)
	{
		unsigned char ch = (unsigned char)*s;
		if (ch == '&') fputs("&amp;", f);
		else if (ch == '<') fputs("&lt;", f);
		else if (ch == '>') fputs("&gt;", f);
		else if (ch >= 0x20 || ch == '\t') fputc(ch, f);
	}
}

static void WriteElement(FILE *f, const char *strName, const char *strText)
{
	fprintf(f, "    <%s>", strName);
	WriteText(f, strText ? strText : "");
	fprintf(f, "</%s>\n", strName);
}

static char *Append(char *s, const char *t)
{
	size_t n = s ? strlen(s) : 0;
	s = realloc(s, n + strlen(t) + 1);
	strcpy(s + n, t);
	return s;
}

/* Retrieves message strTag and writes it; -1 when the server fails or the connection ends. */
static int WriteMessage(Pop3 *p, FILE *f, const char *strTag)
{
	static const char *astrNames[4] = { "Subject", "From", "To", "Cc" };
	char *astrValues[4] = { NULL, NULL, NULL, NULL };
	int nLast = -1, bHeaders = 1, i;
	if (Command(p, "RETR", strTag) != 0) return -1;
	fprintf(f, "  <MailMessage>\n");
	WriteElement(f, "Tag", strTag);
	for (;;)
	{
		if (ReadLine(p) < 0) break;
		char *s = p->line;
		if (strcmp(s, ".") == 0) break;
		if (s[0] == '.') s++;
		if (bHeaders)
		{
			if (*s == 0)
			{
				bHeaders = 0;
				for (i = 0; i < 4; i++) WriteElement(f, astrNames[i], astrValues[i]);
				continue;
			}
			if (*s == ' ' || *s == '\t')
			{
				if (nLast >= 0) astrValues[nLast] = Append(astrValues[nLast], s);
				continue;
			}
			nLast = -1;
			for (i = 0; i < 4; i++)
			{
				size_t n = strlen(astrNames[i]);
				if (strncasecmp(s, astrNames[i], n) == 0 && s[n] == ':' && astrValues[i] == NULL)
				{
					nLast = i;
					s += n + 1;
					while (*s == ' ' || *s == '\t') s++;
					astrValues[i] = Append(NULL, s);
				}
			}
			continue;
		}
		WriteElement(f, "BodyLine", s);
	}
	if (bHeaders)
		for (i = 0; i < 4; i++) WriteElement(f, astrNames[i], astrValues[i]);
	for (i = 0; i < 4; i++) free(astrValues[i]);
	fprintf(f, "  </MailMessage>\n");
	return strcmp(p->line ? p->line : "", ".") == 0 ? 0 : -1;
}

void ReceiveEmailWithDialog(const char *Username, const char *Password, const char *Host, const char *Port, int DeleteOnReceive)
{
	Pop3 p;
	char strPath[4096];
	const char *strTemp = getenv("TMPDIR");
	char **astrTags = NULL;
	int nTags = 0, i;
	FILE *f;

	if (strTemp == NULL || *strTemp == 0) strTemp = "/tmp";
	snprintf(strPath, sizeof(strPath), "%s/ProspectReceive", strTemp);
	mkdir(strPath, 0755);
	strncat(strPath, "/receivedmail.xml", sizeof(strPath) - strlen(strPath) - 1);
	f = fopen(strPath, "w");
	if (f == NULL) return;
	fprintf(f, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<MailFolder xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n");

	if (Open(&p, Username, Password, Host, Port) == 0 && Command(&p, "LIST", NULL) == 0)
	{
		while (ReadLine(&p) >= 0 && strcmp(p.line, ".") != 0)
		{
			char strTag[32];
			if (sscanf(p.line, "%31s", strTag) != 1) continue;
			astrTags = realloc(astrTags, (nTags + 1) * sizeof(char *));
			astrTags[nTags++] = strdup(strTag);
		}
		for (i = 0; i < nTags; i++)
		{
			if (WriteMessage(&p, f, astrTags[i]) != 0) break;
			if (DeleteOnReceive) Command(&p, "DELE", astrTags[i]);
		}
	}
	else
		fprintf(stderr, "QuaviLor.Email.POP3: %s:%s refused or unreachable\n", Host ? Host : "", Port ? Port : "");
	Close(&p);
	for (i = 0; i < nTags; i++) free(astrTags[i]);
	free(astrTags);
	fprintf(f, "</MailFolder>\n");
	fclose(f);
}
