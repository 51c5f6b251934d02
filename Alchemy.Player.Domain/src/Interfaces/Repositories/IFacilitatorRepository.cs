/*
 * Reads the facilitator as a Facilitator or as a Student, and enrolls or unenrolls one with a bool
 * result.
 */
namespace Alchemy.Player.Domain.Interfaces.Repositories
{
    public interface IFacilitatorRepository
    {
        Facilitator GetFacilitator();

        bool EnrollNewFacilitator(Facilitator facilitator);

        bool UnenrollUser();

        Student GetStudentFacilitator();
    }
}
