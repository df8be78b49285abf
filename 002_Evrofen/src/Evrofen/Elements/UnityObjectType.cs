namespace Evrofen.Elements
{
    /// <summary>
    /// The engine type VSObjectToUnity casts to; stored as an int, so the order is kept.
    /// </summary>
    public enum UnityObjectType
    {
        UnityGameObject,
        UnityTransform,
        UnityRectTransform,
        UnityCamera,
        UnityLight,
        UnityCollider,
        UnityCollider2D,
        UnityRigidbody,
        UnityRigidbody2D,
        UnityAudioClip,
        UnityAudioSource,
        UnityAudioMixer,
        UnityTexture,
        UnitySprite,
        UnitySpriteRenderer,
        UnityNavMeshAgent,
        UnityTextAsset,
    }
}
