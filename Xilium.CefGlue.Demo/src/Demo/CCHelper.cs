using System;
using System.Data;
using System.IO;
using System.Media;

namespace Xilium.CefGlue.Demo
{
    /// <summary>The call log of the CC301 phone recorder (an XML file beside the program) and the playing of its recordings.</summary>
    public static class CCHelper
    {
        private static SoundPlayer _player;

        private static string LogFile
        {
            get { return FrmHelper.CurrAppStartupPath + "CC301/calls.xml"; }
        }

        /// <summary>Logs a call: the caller's name and phone, whether it was answered, and its recording.</summary>
        public static void EditXml(string phone, string cname, bool state, string soundid)
        {
            var calls = NewList();
            if (File.Exists(LogFile)) calls.ReadXml(LogFile);
            calls.Rows.Add(cname, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), state ? "已接听" : "未接听", phone, soundid);
            Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
            calls.WriteXml(LogFile, XmlWriteMode.WriteSchema);
        }

        /// <summary>The logged calls, newest first, with the columns NAME, CDATE, STATE, PHONE and SOUNDID; empty before the first call.</summary>
        public static DataTable GetSoundList()
        {
            var logged = NewList();
            if (File.Exists(LogFile)) logged.ReadXml(LogFile);
            var calls = logged.Clone();
            for (int i = logged.Rows.Count - 1; i >= 0; i--) calls.ImportRow(logged.Rows[i]);
            return calls;
        }

        public static void sound_play(string soundid)
        {
            sound_stop(soundid);
            _player = new SoundPlayer(soundid);
            _player.Play();
        }

        public static void sound_stop(string soundid)
        {
            if (_player == null) return;
            _player.Stop();
            _player.Dispose();
            _player = null;
        }

        private static DataTable NewList()
        {
            var calls = new DataTable("call");
            foreach (var column in new[] { "NAME", "CDATE", "STATE", "PHONE", "SOUNDID" }) calls.Columns.Add(column);
            return calls;
        }
    }
}
