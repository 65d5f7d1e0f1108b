/*
 * Internal contract for registering and unregistering Topic objects and filling a caller-supplied
 * list with changed ones.
 */
namespace CalmeVo.Cache
{
    using System.Collections.Generic;

    internal interface ICacheBook
    {
        void GetChangedTopics(List<Topic> lst);
        void RegisterTopic(Topic topic);
        void UnregisterTopic(Topic topic);

        bool AnyTopicChange { get; }
    }
}
