/*
 * Keeps the latest item for each key given by the key selector, together with indexes from
 * symbols, tags and symbol-side pairs to keys, and ordered lists for recent history, first-seen
 * keys, trades and user-submitted orders. AddItem is the only method that adds items: it updates
 * every index and raises a change flag for each topic category that has registered topics. A
 * consumer checks AnyTopicChange and then calls GetChangedTopics, which returns the affected
 * topics and resets the flags, so each change is reported once. The getters that take an index
 * return null when the index is out of range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalmeVo.Cache {
	/// <summary>
	/// One lock guards every index and topic flag, the GetKeyBy lookups included; SymOrNone takes no lock.
	/// </summary>
	public class CacheBook<T>: ICacheBook where T: class {
		/// <summary>
		/// Selectors that read the key, symbol, tag, side and type strings from an item; AddItem
		/// calls each of them once per item.
		/// </summary>
		readonly Func<T, string> _keyFunc;
		readonly Func<T, string> _symbolFunc;
		readonly Func<T, string> _tagFunc;
        readonly Func<T, string> _sideFunc;
        readonly Func<T, string> _typeFunc;
		/// <summary>
		/// Cap on the length of _hist. With 0 the history stays empty, because each insert is
		/// removed again at once.
		/// </summary>
		readonly int _maxHist;

		/// <summary>
		/// Newest item first; repeated adds of the same key stay here as separate entries.
		/// </summary>
		readonly List<T> _hist = new List<T>();
		readonly Dictionary<string, T> _bookByKey = new Dictionary<string, T>();
		/// <summary>
		/// Maps each key to its position in _keyList, so a key keeps the slot of its first add even
		/// after its item is replaced.
		/// </summary>
		readonly Dictionary<string, int> _keyOrder = new Dictionary<string, int>();
		readonly List<string> _keyList = new List<string>();
		/// <summary>
		/// Sorted copy of _keyList, rebuilt by GetByOrderKeySorted only when _keyAddedSinceSort is
		/// set.
		/// </summary>
		readonly List<string> _keyListSorted = new List<string>();
		bool _keyAddedSinceSort = false;
		readonly Dictionary<string, string> _symbolToKey = new Dictionary<string, string>();
		readonly Dictionary<string, string> _tagSymbolToKey = new Dictionary<string, string>();
		readonly Dictionary<string, string> _tagToKey = new Dictionary<string, string>();
		readonly Dictionary<string, string> _symbolSideToKey = new Dictionary<string, string>();
		/// <summary>
		/// These two lists hold keys newest first, each key once.
		/// </summary>
		readonly List<string> _trades = new List<string>();
		readonly List<string> _userSubmittedOrders = new List<string>();

		readonly object _lock = new object();

		public CacheBook(
			Func<T, string> keyFunc, 
			Func<T, string> symbolFunc, 
			Func<T, string> tagFunc, 
            Func<T, string> sideFunc,
            Func<T, string> typeFunc,
			int maxHist=1000
		) {
			_keyFunc = keyFunc;
			_symbolFunc = symbolFunc;
			_tagFunc = tagFunc;
            _sideFunc = sideFunc;
            _typeFunc = typeFunc;
			_maxHist = maxHist;
		}

		public T GetByOrderKeyAdded(int index) {
			lock(_lock) {
				if(index < 0 || index >= _keyList.Count) {
					return null;
				}
				// GetByKey takes the same lock again, which works because Monitor locks are
				// reentrant on the same thread.
				return GetByKey(_keyList[index]);
			}
		}

		public T GetByOrderKeySorted(int index) {
			lock(_lock) {
				// keeping an updated sorted array and a hashset would be more efficient, but it's not needed
				if(_keyAddedSinceSort) {
					_keyAddedSinceSort = false;
					_keyListSorted.Clear();
					_keyListSorted.AddRange(_keyList);
					_keyListSorted.Sort();
				}

				// Here the two lists have the same count, because the sorted copy has just been
				// brought up to date if it was stale.
				if(index < 0 || index >= _keyList.Count) {
					return null;
				}
				return GetByKey(_keyListSorted[index]);
			}
		}

		public T GetByOrderItemAdded(int index) {
			lock(_lock) {
				if(index < 0 || index >= _hist.Count) {
					return null;
				}
				return _hist[index];
			}
		}

		public T GetTradesByOrderItemAdded(int index) {
			lock (_lock) {
				if (index < 0 || index >= _trades.Count) {
					return null;
				}
				return GetByKey(_trades[index]);
			}
		}

		public T GetUserSubmittedOrders(int index) {
			lock (_lock) {
				if (index < 0 || index >= _userSubmittedOrders.Count) {
					return null;
				}
				return GetByKey(_userSubmittedOrders[index]);
			}
		}

		public T GetByKey(string key) {
			lock(_lock) {
                // A null key makes the dictionary throw ArgumentNullException instead of returning
                // null.
                return _bookByKey.TryGetValue(key, out T order) ? order : null;
			}
		}

		/// <summary>
		/// Items and topics without a symbol share the "*" entry, both in _symbolsChanged and in
		/// the tag-symbol index.
		/// </summary>
		public string SymOrNone(string symbol) {
			if(string.IsNullOrEmpty(symbol)) {
				return "*"; // this is how we index symbols without a symbol
			} else {
				return symbol;
			}
		}

		public string GetKeyBySymbol(string symbol) {
			lock(_lock) {
				string v = null;
				if(!_symbolToKey.TryGetValue(symbol, out v)) {
					return null;
				}
				return v;
			}
		}

		public string GetKeyByTagSymbol(string tagSymbol) {
			lock(_lock) {
				string v = null;
				if(!_tagSymbolToKey.TryGetValue(tagSymbol, out v)) {
					return null;
				}
				return v;
			}
		}

		public string GetKeyByTag(string tag) {
			lock(_lock) {
				string v = null;
				if(!_tagToKey.TryGetValue(tag, out v)) {
					return null;
				}
				return v;
			}
		}

		public string GetKeyBySymbolSide(string symbolSide) {
			lock(_lock) {
				string v = null;
				if(!_symbolSideToKey.TryGetValue(symbolSide, out v)) {
					return null;
				}
				return v;
			}
		}

		public void AddItem(T item) {
			lock(_lock) {
				// All five selectors run before any index changes, so a selector that throws
				// leaves the book as it was.
				string key = _keyFunc(item);
				string tag = _tagFunc(item);
                string side = _sideFunc(item);
				string symbol = _symbolFunc(item);
                string type = _typeFunc(item);
                
				if(!string.IsNullOrEmpty(symbol)) {
					// Whichever item was added last for a symbol wins, whatever its type.
					_symbolToKey[symbol] = key;
				}

                // A repeated key replaces the stored item, so every key-based lookup returns the
                // newest version.
                _bookByKey[key] = item;

				// Only items whose type is exactly "UserSubmitOrder" feed the tag, tag-symbol and
				// symbol-side indexes.
				if(!string.IsNullOrEmpty(type) && type == "UserSubmitOrder") {
					if(!_userSubmittedOrders.Contains(key)) {
						_userSubmittedOrders.Insert(0, key); // if there are duplicates, then this would have to be limited
					}
					if(!string.IsNullOrEmpty(tag)) {
						_tagToKey[tag] = key;

						// For example, tag "t1" with no symbol gives "t1:*".
						string tagSymbol = tag + ":" + SymOrNone(symbol);
						_tagSymbolToKey[tagSymbol] = key;
					}
					if(!string.IsNullOrEmpty(side)) {
						side = side.ToUpper();
						// After upper-casing, any side that starts with B, such as "buy", maps to
						// B, and any other side, such as "short", maps to S, which gives keys like
						// "XYZ:B".
						string buysell = side.StartsWith("B") ? "B" : "S";

						string symbolSide = symbol + ":" + buysell;
						_symbolSideToKey[symbolSide] = key;
					}
				} else if(!string.IsNullOrEmpty(type) && type == "ExchangeTradeOrder") {
					// Contains scans the whole trade list.
					if(!_trades.Contains(key)) { // only add new trades
						_trades.Insert(0, key); // if there are duplicates, then this would have to be limited
					}
				}

				// A flag is raised only when topics of that kind are registered, so nothing is
				// tracked while there are no subscribers.
				if(_topicByKey.Count > 0) {
					_changeTopicByKey = true;
					_symbolsChanged[SymOrNone(symbol)] = true;
				}

				// Trace with maxHist 2: after adding a, b and c the list is c, b, and a has been
				// dropped from index 2.
				_hist.Insert(0, item);
				while(_hist.Count > _maxHist) { // don't keep the whole thing
					_hist.RemoveAt(_maxHist);
				}

				if(_topicByOrderItemAdded.Count > 0) {
					_changeTopicByOrderItemAdded = true;
				}

				// Only the first add of a key makes _keyList longer and marks the sorted copy as
				// stale.
				if(!_keyOrder.ContainsKey(key)) {
					_keyOrder[key] = _keyList.Count;
					_keyList.Add(key);
					_keyAddedSinceSort = true;
				}

				if(_topicByOrderKeyAdded.Count > 0) {
					_changeTopicByOrderKeyAdded = true;
				}

				if(_topicByOrderKeySorted.Count > 0) {
					_changeTopicByOrderSorted = true;
				}
			}
		}

		/// <summary>
		/// The predicate runs under the lock and the result is a new list in dictionary order,
		/// which callers may keep after later adds.
		/// </summary>
		public List<T> Select(Func<T, bool> fn) {
			lock(_lock) {
				return _bookByKey.Values.Cast<T>().Where(item => fn(item)).ToList();
			}
		}

		/// <summary>
		/// Registered topics per category, each keyed by Topic.Key, so registering the same key
		/// again replaces the earlier topic.
		/// </summary>
		readonly Dictionary<string, Topic> _topicByKey = new Dictionary<string, Topic>();
		readonly Dictionary<string, Topic> _topicByOrderKeySorted = new Dictionary<string, Topic>();
		readonly Dictionary<string, Topic> _topicByOrderKeyAdded = new Dictionary<string, Topic>();
		readonly Dictionary<string, Topic> _topicByOrderItemAdded = new Dictionary<string, Topic>();
		bool _changeTopicByKey = false;
		bool _changeTopicByOrderSorted = false;
		bool _changeTopicByOrderKeyAdded = false;
		bool _changeTopicByOrderItemAdded = false;
		/// <summary>
		/// Symbols, passed through SymOrNone, that AddItem has touched since the last
		/// GetChangedTopics.
		/// </summary>
		readonly Dictionary<string, bool> _symbolsChanged = new Dictionary<string, bool>();

		public bool AnyTopicChange {
			get {
				lock(_lock) {
					return 
						_changeTopicByKey || 
						_changeTopicByOrderItemAdded ||
						_changeTopicByOrderKeyAdded ||
						_changeTopicByOrderSorted;
				}
			}
		}

		/// <summary>
		/// Appends to the caller's list without clearing it. A by-key topic with no symbol is
		/// returned on any by-key change; other by-key topics are returned only when their symbol
		/// was touched. All flags and the symbol set are reset afterwards, so a second call before
		/// the next AddItem returns nothing.
		/// </summary>
		public void GetChangedTopics(List<Topic> lst) {
			lock(_lock) {
				if(_changeTopicByKey) {
					foreach(var kvp in _topicByKey) {
						if(string.IsNullOrEmpty(kvp.Value.Symbol) || _symbolsChanged.ContainsKey(SymOrNone(kvp.Value.Symbol))) {
							lst.Add(kvp.Value);
						}
					}
				}
				if(_changeTopicByOrderItemAdded) {
					lst.AddRange(_topicByOrderItemAdded.Values);
				}
				if(_changeTopicByOrderKeyAdded) {
					lst.AddRange(_topicByOrderKeyAdded.Values);
				}
				if(_changeTopicByOrderSorted) {
					lst.AddRange(_topicByOrderKeySorted.Values);
				}

				_changeTopicByKey = false;
				_changeTopicByOrderItemAdded = false;
				_changeTopicByOrderKeyAdded = false;
				_changeTopicByOrderSorted = false;
				_symbolsChanged.Clear();
			}
		}

		/// <summary>
		/// The first matching flag decides the category; a topic with none of the four flags
		/// throws, and the exception leaves RegisterTopic or UnregisterTopic. This method is only
		/// called while the lock is held.
		/// </summary>
		private Dictionary<string, Topic> GetTopicDict(Topic topic) {
			if(topic.IsByKey) {
				return _topicByKey;
			} else if(topic.IsByOrderKeySorted) {
				return _topicByOrderKeySorted;
			} else if(topic.IsByOrderKeyAdded) {
				return _topicByOrderKeyAdded;
			} else if(topic.IsByOrderItemAdded) {
				return _topicByOrderItemAdded;
			}
			throw new NotImplementedException();
		}

		public void RegisterTopic(Topic topic) {
			lock(_lock) {
				GetTopicDict(topic)[topic.Key] = topic;
			}
		}

		/// <summary>
		/// Removing a key that is not registered does nothing, and pending change flags stay set.
		/// </summary>
		public void UnregisterTopic(Topic topic) {
			lock(_lock) {
				GetTopicDict(topic).Remove(topic.Key);
			}
		}
	}
}
