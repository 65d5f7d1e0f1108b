// Stand-in server: talipc routing. A link that registers a service and topic (REGISTER, from
// TNRegisterService, answered with the same frame) is sent each conversation that a link
// initiates for them; every frame of such a conversation is passed on between the two links, both
// ways, under the id each side knows it by (the server picks the id on the serving link, with the
// top bit set). A talipc conversation that a service of this server answers itself (INITIATE with
// w1 = 1) has its terminate answered with one, as a talipc peer does.

using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIn
{
    static class TalipcRouting
    {
        static readonly object Lock = new object();

        /// <summary>
        /// The link serving each registered "SERVICE/TOPIC"; the last registration wins.
        /// </summary>
        static readonly Dictionary<string, Link> Registered = new Dictionary<string, Link>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Each end of a routed conversation (link, id) to the other end, and the ends that have
        /// sent their terminate: the route goes once both have.
        /// </summary>
        static readonly Dictionary<Tuple<Link, uint>, Tuple<Link, uint>> Routes = new Dictionary<Tuple<Link, uint>, Tuple<Link, uint>>();
        static readonly HashSet<Tuple<Link, uint>> Ended = new HashSet<Tuple<Link, uint>>();

        /// <summary>
        /// The talipc conversations this server answers itself.
        /// </summary>
        static readonly HashSet<Tuple<Link, uint>> Answered = new HashSet<Tuple<Link, uint>>();

        static uint _next = 0x80000000;

        /// <summary>
        /// Takes the frames that are routing's: registrations, an initiate for a registered service
        /// and the frames of a routed conversation. False: the link handles the frame itself.
        /// </summary>
        public static bool Receive(Link link, Frame f)
        {
            var from = Tuple.Create(link, f.Conv);
            Tuple<Link, uint> to;
            Link peer;
            lock (Lock)
            {
                switch (f.Type)
                {
                    case MsgType.Register:
                        Registered[f.S[0] + "/" + f.S[1]] = link;
                        Console.WriteLine("REGISTER {0}/{1}", f.S[0], f.S[1]);
                        to = from; // answered with the frame itself, now that it is in place
                        break;
                    case MsgType.Deregister:
                        if (Registered.TryGetValue(f.S[0] + "/" + f.S[1], out peer) && peer == link)
                            Registered.Remove(f.S[0] + "/" + f.S[1]);
                        to = from;
                        break;
                    case MsgType.Initiate:
                        if (!Registered.TryGetValue(f.S[1] + "/" + f.S[2], out peer))
                        {
                            if (f.W[1] != 0)
                                Answered.Add(from);
                            return false;
                        }
                        to = Tuple.Create(peer, _next++);
                        Routes[from] = to;
                        Routes[to] = from;
                        Console.WriteLine("INITIATE {0}/{1} machine '{2}': routed", f.S[1], f.S[2], f.S[0]);
                        break;
                    default:
                        if (!Routes.TryGetValue(from, out to))
                        {
                            if (f.Type != MsgType.Terminate || !Answered.Remove(from))
                                return false;
                            to = null; // answered below; the link ends its conversation too
                            break;
                        }
                        if (f.Type == MsgType.Terminate)
                            Ended.Add(from);
                        if ((f.Type == MsgType.Terminate && Ended.Contains(to)) || (f.Type == MsgType.InitAck && f.W[0] == 0))
                            Forget(from, to);
                        break;
                }
            }
            if (to == null)
            {
                link.Send(new Frame(MsgType.Terminate, f.Conv));
                return false;
            }
            f.Conv = to.Item2;
            to.Item1.Send(f);
            return true;
        }

        /// <summary>
        /// The link has closed: its services go, and the other end of each of its routed
        /// conversations is sent a terminate unless one went already.
        /// </summary>
        public static void Drop(Link link)
        {
            var notify = new List<Tuple<Link, uint>>();
            lock (Lock)
            {
                foreach (string key in Registered.Where(r => r.Value == link).Select(r => r.Key).ToList())
                    Registered.Remove(key);
                foreach (Tuple<Link, uint> from in Routes.Keys.Where(k => k.Item1 == link).ToList())
                {
                    Tuple<Link, uint> to;
                    if (!Routes.TryGetValue(from, out to))
                        continue;
                    if (!Ended.Contains(from))
                        notify.Add(to);
                    Forget(from, to);
                }
                Answered.RemoveWhere(k => k.Item1 == link);
            }
            foreach (Tuple<Link, uint> to in notify)
                to.Item1.Send(new Frame(MsgType.Terminate, to.Item2));
        }

        static void Forget(Tuple<Link, uint> a, Tuple<Link, uint> b)
        {
            Routes.Remove(a);
            Routes.Remove(b);
            Ended.Remove(a);
            Ended.Remove(b);
        }
    }
}
