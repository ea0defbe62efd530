/*
 * Collection contract for adding, removing and re-sorting draw groups.
 */
namespace Dalvaria.Sprites {
	public interface IDrawGroupList {
		void AddDrawGroup(IDrawGroup group);
		void RemoveDrawGroup(IDrawGroup group);
		void SortDrawGroupList();
	}
}
