// Part of the InfiniteScroll stand-in: the message that an item receives (through
// ExecuteEvents.Execute) when the list gives it a new position.
using UnityEngine.EventSystems;

public interface IInfiniteScrollBaseItemReceiveMessage : IEventSystemHandler
{
	void UpdateItemP(InfiniteScroll parent, int count);
}
