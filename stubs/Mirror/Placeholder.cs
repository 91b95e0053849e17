namespace Mirror { public class Placeholder {} }
