// Stand-in for the game server's php scripts: the shared helpers of the handler classes.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Server
{
    internal abstract class Handlers
    {
        protected readonly GameServer server;

        protected Handlers(GameServer server)
        {
            this.server = server;
        }

        protected World world
        {
            get { return server.World; }
        }

        public abstract void Register(Dictionary<string, Func<string[], string>> handlers);

        /// <summary>
        /// The player named by a body that ends with "UserID` Passwd".
        /// </summary>
        protected Player PlayerOf(string[] f)
        {
            if (f.Length < 2)
            {
                return null;
            }
            return world.FindPlayer(f[f.Length - 2]);
        }

        protected static int I(string s)
        {
            return World.I(s);
        }

        protected static long L(string s)
        {
            return World.L(s);
        }

        protected static float F(string s)
        {
            return World.F(s);
        }

        /// <summary>
        /// Joins the reply fields with "` ".
        /// </summary>
        protected static string Reply(params object[] fields)
        {
            Reply r = new Reply();
            foreach (object o in fields)
            {
                r.Add(o);
            }
            return r.ToString();
        }
    }

    /// <summary>
    /// A reply built field by field; numbers are written in the invariant culture.
    /// </summary>
    internal class Reply
    {
        private readonly List<string> fields = new List<string>();

        public Reply Add(object value)
        {
            if (value is bool)
            {
                fields.Add((bool)value ? "1" : "0");
            }
            else if (value is IFormattable)
            {
                fields.Add(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
            }
            else
            {
                fields.Add(value == null ? string.Empty : value.ToString());
            }
            return this;
        }

        public Reply AddAll(params object[] values)
        {
            foreach (object o in values)
            {
                Add(o);
            }
            return this;
        }

        public int Count
        {
            get { return fields.Count; }
        }

        public override string ToString()
        {
            return string.Join("` ", fields);
        }
    }
}
