/*
 * Entity Framework Core context over a SQLite file whose path comes from the constructor.
 * OnConfiguring turns that path into a "Filename=" connection string, and each DbSet exposes one
 * table.
 */
using Microsoft.EntityFrameworkCore;



namespace Peldelia.Models
{
    public class DatabaseContext : DbContext
    {
        private string DBPath { get; set; }



        public DbSet<Analytic> Analytics { get; set; }
        public DbSet<Token> Tokens { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<EventSent> EventsSent { get; set; }
        public DbSet<SendEventResult> SendEventResults { get; set; }

        public DatabaseContext(string path)
        {
            this.DBPath = path;
        }

        protected override void OnConfiguring(DbContextOptionsBuilder options)
            => options.UseSqlite($"Filename={this.DBPath}");
    }
}
