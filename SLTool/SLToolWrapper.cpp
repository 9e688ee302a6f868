// SLToolWrapper: SLTool's native helper. CallLoad starts a program with its command line, without waiting for it.
#include <cerrno>
#include <cstdint>
#include <string>
#include <vector>
#include <fcntl.h>
#include <sys/wait.h>
#include <unistd.h>

namespace
{
    // UTF-16 (as CharSet.Unicode passes strings) to UTF-8
    std::string ToUtf8(const char16_t* text)
    {
        std::string result;
        for (; text != nullptr && *text != 0; ++text)
        {
            uint32_t c = *text;
            if (c >= 0xD800 && c <= 0xDBFF && text[1] >= 0xDC00 && text[1] <= 0xDFFF)
            {
                c = 0x10000 + ((c - 0xD800) << 10) + (*++text - 0xDC00);
            }
            if (c < 0x80)
            {
                result += static_cast<char>(c);
            }
            else if (c < 0x800)
            {
                result += static_cast<char>(0xC0 | (c >> 6));
                result += static_cast<char>(0x80 | (c & 0x3F));
            }
            else if (c < 0x10000)
            {
                result += static_cast<char>(0xE0 | (c >> 12));
                result += static_cast<char>(0x80 | ((c >> 6) & 0x3F));
                result += static_cast<char>(0x80 | (c & 0x3F));
            }
            else
            {
                result += static_cast<char>(0xF0 | (c >> 18));
                result += static_cast<char>(0x80 | ((c >> 12) & 0x3F));
                result += static_cast<char>(0x80 | ((c >> 6) & 0x3F));
                result += static_cast<char>(0x80 | (c & 0x3F));
            }
        }
        return result;
    }

    // a Windows command line into its arguments: white space separates them, double quotes group, \" is a quote
    std::vector<std::string> SplitCommandLine(const std::string& commandLine)
    {
        std::vector<std::string> arguments;
        std::string current;
        bool inArgument = false;
        bool quoted = false;
        for (size_t i = 0; i < commandLine.size(); ++i)
        {
            char c = commandLine[i];
            if (c == '\\' && i + 1 < commandLine.size() && commandLine[i + 1] == '"')
            {
                current += '"';
                inArgument = true;
                ++i;
            }
            else if (c == '"')
            {
                quoted = !quoted;
                inArgument = true;
            }
            else if ((c == ' ' || c == '\t') && !quoted)
            {
                if (inArgument)
                {
                    arguments.push_back(current);
                    current.clear();
                    inArgument = false;
                }
            }
            else
            {
                current += c;
                inArgument = true;
            }
        }
        if (inArgument)
        {
            arguments.push_back(current);
        }
        return arguments;
    }
}

// verb "" means open, the only verb here; hide has no meaning here. Returns whether the program started.
extern "C" int CallLoad(const char16_t* executablePath, const char16_t* commandLine, const char16_t* verb, int hide)
{
    std::string path = ToUtf8(executablePath);
    std::vector<std::string> arguments = SplitCommandLine(ToUtf8(commandLine));
    arguments.insert(arguments.begin(), path);
    std::vector<char*> argv;
    for (std::string& argument : arguments)
    {
        argv.push_back(&argument[0]);
    }
    argv.push_back(nullptr);

    // the exec's error comes back through a pipe that a successful exec closes
    int status[2];
    if (path.empty() || pipe2(status, O_CLOEXEC) != 0)
    {
        return 0;
    }
    pid_t child = fork();
    if (child == 0)
    {
        // a second fork, so that the program is not left to this process to reap
        pid_t program = fork();
        if (program == 0)
        {
            execvp(argv[0], argv.data());
            int error = errno;
            ssize_t written = write(status[1], &error, sizeof(error));
            (void)written;
            _exit(127);
        }
        _exit(program > 0 ? 0 : 1);
    }
    close(status[1]);
    int childStatus = 0;
    int error = 0;
    bool started = (child > 0) && (waitpid(child, &childStatus, 0) == child) && WIFEXITED(childStatus)
        && (WEXITSTATUS(childStatus) == 0) && (read(status[0], &error, sizeof(error)) == 0);
    close(status[0]);
    return started ? 1 : 0;
}
