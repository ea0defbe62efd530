// Placeholder for the cooldown pie effect: stubs/ContentPipeline's PlaceholderEffectProcessor does not
// compile this file; it builds an effect with one technique and one pass and no shaders of its own,
// so the sprites drawn with it use SpriteBatch's own shaders.
