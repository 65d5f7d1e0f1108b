/*
 * Clears the check on disabled controls and, if no enabled control is left checked, checks the
 * first enabled one; the radio-button version also unchecks all the others.
 */
using System.Windows.Forms;

namespace CalmeVo.SetupForm {
	static class RadioHelper {
		public static void MakeConsistent(params RadioButton[] ar) {
			foreach(var r in ar) {
				if(!r.Enabled) {
					r.Checked = false;
				}
			}
			foreach(var r in ar) {
				if(r.Enabled && r.Checked) {
					return;
				}
			}

			// If no control is enabled, all of them end up unchecked.
			bool first = false;
			foreach(var r in ar) {
				if(r.Enabled && !first) {
					r.Checked = true;
					first = true;
				} else {
					r.Checked = false;
				}
			}
		}

		public static void MakeConsistent(params CheckBox[] ar) {
			foreach(var r in ar) {
				if(!r.Enabled) {
					r.Checked = false;
				}
			}
			foreach(var r in ar) {
				if(r.Enabled && r.Checked) {
					return;
				}
			}

			bool first = false;
			foreach(var r in ar) {
				if(r.Enabled && !first) {
					r.Checked = true;
					first = true;
				}
			}
		}
	}
}
