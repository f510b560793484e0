/*
 * User-facing error messages in Russian, numbered #1 to #9 in their text, with \n splitting each
 * into a cause line and an advice line. E_GAME_FILES and E_GAME_TYPE instead end in a colon and
 * space, so text joined after them reads as the message's detail.
 */
namespace launcher.Core.Enums
{
    static class ErrorCodes
    {
        public const string E_LAUNCHER_SETTINGS = "#1 Файл настроек settings.json не найден.\nПереустановите лаунчер.";
        public const string E_LAUNCHER_ID = "#2 Неверный ID лаунчера.\nСвяжитесь с администрацией.";
        public const string E_LAUNCHER_API = "#3 Сервер лаунчера недоступен.\nПроверьте подключение к интернету.";
        public const string E_GAME_ARCHIVE = "#4 Ошибка архива игры.\nПереустановите игру в настройках.";
        public const string E_GAME_FILES = "#5 Ошибка файлов игры: ";
        public const string E_UNZIP_CRASH = "#6 Ошибка распаковки.\nПроверьте свободное место на диске.";
        public const string E_BYPASS_UNZIP = "#7 Ошибка распаковки bypass.zip.\nСвяжитесь с администрацией.";
        public const string E_SERVER_IP = "#8 Неверный адрес сервера.\nСвяжитесь с администрацией.";
        public const string E_GAME_TYPE = "#9 Ошибка запуска игры: ";
    }
}
