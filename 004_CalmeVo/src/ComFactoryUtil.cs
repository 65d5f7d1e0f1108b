/*
 * Lazily creates and caches three process-wide dynamic objects, each located by a ProgID string.
 * Each property getter checks its static field and resolves a type through GetTypeFromProgID. It
 * then instantiates the type with Activator.CreateInstance and shows a message box if the field is
 * still null. On platforms where ProgID lookup throws NotImplementedException, the type is instead
 * found by scanning this assembly and the ApiProxy assembly for a matching ProgIdAttribute. A
 * failed creation leaves the field null, so the next access retries and can show the message
 * again.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CalmeVo
{
    public class ComFactoryUtil
    {
        /// <summary>
        /// Each of these three fields is null until its getter first creates an instance; every
        /// later caller then shares that same object.
        /// </summary>
        private static dynamic _orderRtd;
        private static dynamic _orderEntry;
        private static dynamic _rtutility;

        /// <summary>
        /// Mono has no COM, and Type.GetTypeFromProgID throws there: the ProgID then names the class
        /// that carries it, in this assembly (the RTUtility stand-in) or in ApiProxy.
        /// </summary>
        private static Type GetTypeFromProgID(string progId)
        {
            try
            {
                // The single-argument overload returns null for an unregistered ProgID rather than
                // throwing, so the getters treat null as a failure.
                return Type.GetTypeFromProgID(progId);
            }
            catch (NotImplementedException)
            {
                // This assembly's types come first, so a match here wins over ApiProxy;
                // FirstOrDefault yields null when no type carries the ProgID.
                return typeof(ComFactoryUtil).Assembly.GetTypes().Concat(typeof(ApiProxy.OrderRtd).Assembly.GetTypes())
                    .FirstOrDefault(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false).Any(a => ((ProgIdAttribute)a).Value == progId));
            }
        }

        public static dynamic RTUtility
        {
            get
            {
                if (_rtutility == null)
                {
                    var type = GetTypeFromProgID("MitatiaRtd.RTUtility.1");
                    if (type != null)
                        _rtutility = Activator.CreateInstance(type);
                    // This check covers the null-type path too, reporting the failure and leaving
                    // the field null so the next access tries again.
                    if (_rtutility == null)
                        MessageBox.Show("Failed to create RTUtility.");
                }
                return _rtutility;
            }
        }

        public static dynamic OrderRtd
        {
            get
            {
                if (_orderRtd == null)
                {
                    Type type;
                    // The ProgID depends on process bitness, so a 64-bit and a 32-bit process
                    // resolve different types for the same property.
                    if (Environment.Is64BitProcess)
                        type = GetTypeFromProgID("ApiProxy.OrderRtd");
                    else
                        type = GetTypeFromProgID("MIMEDOR.MitaTia.1");
                    if (type != null)
                        _orderRtd = Activator.CreateInstance(type);
                    if (_orderRtd == null)
                        MessageBox.Show("Failed to create OrderRtd Utility");
                }

                return _orderRtd;
            }
        }

        public static dynamic OrderEntry
        {
            get
            {
                if (_orderEntry == null)
                {
                    // Unlike OrderRtd, this uses one ProgID regardless of bitness.
                    var type = GetTypeFromProgID("ApiProxy.OrderEntry");
                    if (type != null)
                        _orderEntry = Activator.CreateInstance(type);
                    if (_orderEntry == null)
                        MessageBox.Show("Failed to create OrderEntry Utility");
                }

                return _orderEntry;
            }
        }
    }
}
