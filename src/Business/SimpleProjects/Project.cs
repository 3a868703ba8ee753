/*
 * Holds a project's id and name in two public, settable fields.
 */
namespace obriLix.Business.SimpleProjects
{
    public class Project
    {
        public string Name;
        public int Id;

        public Project(int id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
