// Part of the InfiniteScroll stand-in: the interface that the list's controllers (components on
// the list's own object) implement. OnSetupScrollPanel is called at each Initialize, before the
// items are updated (the controller sizes the panel); OnPostSetupItems once, after the list first
// made its items (the controller adds its onUpdateItem listener).
public interface IInfiniteScrollSetup
{
	void OnPostSetupItems();
	void OnSetupScrollPanel();
}
