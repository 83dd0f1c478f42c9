using UnityEngine;

public interface IAbility {
    float Duration { get; set; }
    SpriteRenderer Renderer { get; set; }
    void Activate();
}
