//Id локаций (LocationLibItem.id).
public enum Levels {
	Farm = 1,
	Mesozoic,
	Paris
}

public static class LevelBehaviourFactory {
	public static ILevel Create(Levels level) {
		switch (level) {
			case Levels.Mesozoic:
				return new MesozoicBehaviour();
			case Levels.Paris:
				return new ParisBehaviour();
		}
		return new FarmBehaviour();
	}
}
